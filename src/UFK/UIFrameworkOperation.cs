/*
 * Abstract base for UI operations driven by UIFrameworkOperatStack: subclasses must implement
 * invoke, release and initialise on a GameObject, and may override the empty lifecycle hooks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UFK
{
    public abstract class UIFrameworkOperation : MonoBehaviour
    {
        /// <summary>
        /// 初始化状态
        /// </summary>
        protected bool bInitialed;

        /// <summary>
        /// UFKOperatAlpha reads Pop as a fade toward alpha 0 and Push as a fade toward 1, flipping
        /// after each fade.
        /// </summary>
        public CurrentStauts currentStauts;

        public Button triggerBtn;

        public enum CurrentStauts
        {
            Pop,
            Push,
        }

        public abstract void UFKFuncInvoke(GameObject go);

        public abstract void UFKFuncRealse(GameObject go);

        public abstract void UFKFuncInitial(GameObject go);

        public virtual void UFKInvoked()
        {
        }

        public virtual void UFKInvoking()
        {
        }

        public virtual void UFKRealsed()
        {
        }

        public virtual void UFKRealseing()
        {
        }

        public virtual void UFKInitialed()
        {
        }

        public virtual void UFKInitialing()
        {
        }

    }
}
