/*
 * Binds inspector-listed buttons to a shared operation stack. At Start each UFKEvent's button gets
 * one click listener chosen by its status: Push sends the target's UIFrameworkOperation onto the
 * stack and starts it, Pop passes the target to the stack's pop. Pushing also disables the clicked
 * button, while the stack's pop re-enables the popped operation's triggerBtn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace UFK
{
    [Serializable]
    public class UFKEvent
    {
        public Button btn;
        public GameObject target;
        public UIFrameworkOperation.CurrentStauts currentStauts;
    }

    public class UIFrameworkManager : MonoBehaviour
    {
        public UIFrameworkOperatStack ufkos;
        public List<UFKEvent> ufkEvent = new List<UFKEvent>();

        protected void Start()
        {
            // An inspector-assigned stack is kept; otherwise an empty one is created before any
            // listener can fire.
            if (ufkos == null)
            {
                ufkos = new UIFrameworkOperatStack();
            }
            for (int i = 0; i < ufkEvent.Count; i++)
            {
                AddListener(ufkEvent[i].btn, ufkEvent[i].target, i);
            }

        }

        private void AddListener( Button btn, GameObject go, int index)
        {
            switch (ufkEvent[index].currentStauts) {
                case UIFrameworkOperation.CurrentStauts.Pop:
                    btn.onClick.AddListener(() => { StackPop(go); });
                    break;
                case UIFrameworkOperation.CurrentStauts.Push:
                    btn.onClick.AddListener(() => { StackPush(go); });
                    break;
            }

            
        }

        public void StackPush(GameObject go)
        {
            // The clicked button must be the EventSystem's selected object and carry a Button
            // component.
            GameObject currentGo = EventSystem.current.currentSelectedGameObject;
            currentGo.GetComponent<Button>().interactable = false;
            ufkos.UFKStackPush(go.GetComponent<UIFrameworkOperation>());
            
        }

        public void StackPop( GameObject go)
        {
            ufkos.UFKStackPop(go);
            
        }

    }
}
