/*
 * Keeps running UI operations in push order. Push records an operation and invokes it on its own
 * GameObject; pop removes up to two, re-enabling the first one's triggerBtn and invoking both with
 * the given object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UFK
{
    public class UIFrameworkOperatStack
    {
        public Stack<UIFrameworkOperation> ufkStack = new Stack<UIFrameworkOperation>();

        internal void UFKStackPush(UIFrameworkOperation ufko)
        {
            Debug.Log("Push " + ufko.name);
            ufkStack.Push(ufko);
            ufko.UFKFuncInvoke(ufko.gameObject);
        }

        internal void UFKStackPop( GameObject go)
        {
            // Popping an empty stack does nothing.
            if (ufkStack.Count <= 0)
                return;
            UIFrameworkOperation ufko = ufkStack.Pop();
            ufko.triggerBtn.interactable = true;
            ufko.UFKFuncInvoke(go);

            // The operation pushed before it goes too, when there is one.
            if (ufkStack.Count <= 0)
                return;
            ufko = ufkStack.Pop();
            ufko.UFKFuncInvoke(go);

        }
    }
}
