/*
 * Alpha fade subclass that passes initialise and invoke straight to the base and logs a message
 * whenever the main fade finishes and UFKInvoked runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UFK
{
    public class UFKOperatAlpha_BtnAction : UFKOperatAlpha
    {
        public override void UFKFuncInitial(GameObject go)
        {
            base.UFKFuncInitial(go);
        }

        public override void UFKFuncInvoke(GameObject go)
        {
            base.UFKFuncInvoke(go);
        }

        public override void UFKInvoked()
        {
            base.UFKInvoked();
            Debug.Log("分享");
        }
    }
}
