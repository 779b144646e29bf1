/*
 * Fades the alpha of an Image, Text or CanvasGroup on this object when invoked. UFKFuncInvoke
 * initialises once, activates the objects and starts a coroutine that, after a delay, eases alpha
 * each frame toward 0 or 1 by currentStauts. The status then flips, so successive invokes
 * alternate fade-out and fade-in, and UFKInvoked may start a second coroutine that fades a
 * just-shown element out again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UFK
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UFKOperatAlpha : UIFrameworkOperation
    {
        /// <summary>
        /// Only the field matching alphaSetting.componentType is filled by UFKFuncInitial; the
        /// other two stay null.
        /// </summary>
        protected CanvasGroup cg;
        protected Image image;
        protected Text text;
        public AlphaSetting alphaSetting;
        public AutoHideSettings autoSettings;
        /// <summary>
        /// 按钮操作
        /// </summary>
        public override void UFKFuncInvoke(GameObject go)
        {
            // Initialisation runs on the first invoke only, so the starting direction depends on
            // whether this object was active at that moment.
            if (!bInitialed)
            {
                UFKFuncInitial(go);
            }
            go.SetActive(true);
            gameObject.SetActive(true);
            // The coroutine needs this object active; it still starts only if go is active in the
            // hierarchy, which fails under an inactive parent.
            if (go.activeInHierarchy)
            {
                StartCoroutine(CoroutineOperat());
            }
        }

        public override void UFKFuncRealse(GameObject go)
        {
        }

        public override void UFKFuncInitial(GameObject go)
        {
            // The faded component is fetched from this object, not from go, so it must sit beside
            // this script or the matching field stays null.
            alphaSetting.self = go;
            switch (alphaSetting.componentType)
            {
                case AlphaSetting.ComponentType.Image:
                    image = GetComponent<Image>();
                    break;
                case AlphaSetting.ComponentType.Text:
                    text = GetComponent<Text>();
                    break;
                case AlphaSetting.ComponentType.CanvasGroup:
                    cg = GetComponent<CanvasGroup>();
                    if (!cg)
                    {
                        cg = gameObject.AddComponent<CanvasGroup>();
                    }
                    break;
            }
            // An object visible at setup gets Pop, so its first run fades to 0; a hidden one gets
            // Push and fades in to 1.
            if (gameObject.activeInHierarchy)
            {
                currentStauts = CurrentStauts.Pop;
            }
            else
            {
                currentStauts = CurrentStauts.Push;
            }
            bInitialed = true;
        }

        public override void UFKInvoked()
        {
            base.UFKInvoked();
            // Only a fade-in (its status now flipped to Pop) is hidden again automatically.
            if (autoSettings.autoHide && currentStauts == CurrentStauts.Pop)
            {
                // Coroutines start only on active objects, so the object is made active first.
                if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }
                StartCoroutine(AutoHideCoroutineOperat());
            }
        }

        IEnumerator CoroutineOperat()
        {
            yield return new WaitForSeconds(alphaSetting.delayTime);
            // Each frame moves alpha by the fraction Time.deltaTime * transitionSpeed of the
            // remaining gap, for transitionTime seconds. Example: at 50 fps with speed 5 the
            // fraction is 0.1, so a fade-in from 0 gives 0.1, 0.19, and after one second about
            // 0.995, not exactly 1.
            float currentTime = alphaSetting.transitionTime;
            while (currentTime > 0)
            {
                switch (alphaSetting.componentType)
                {
                    case AlphaSetting.ComponentType.Image:
                        ImageOperate(GetTargetValue());
                        break;
                    case AlphaSetting.ComponentType.Text:
                        TextOperate(GetTargetValue());
                        break;
                    case AlphaSetting.ComponentType.CanvasGroup:
                        CanvasGroupOperate(GetTargetValue());
                        break;
                }
                currentTime -= Time.deltaTime;
                yield return null;
            }
            // The status flips before UFKInvoked so the auto-hide check sees the new one; a
            // transitionTime of zero or less skips the loop but still flips.
            FlipCurrentStauts();
            UFKInvoked();
            StopCoroutine(CoroutineOperat());
        }

        IEnumerator AutoHideCoroutineOperat()
        {
            // With the status now Pop this fades toward 0, and the final flip may deactivate the
            // object.
            yield return new WaitForSeconds(autoSettings.delayTime);
            float currentTime = alphaSetting.transitionTime;
            while (currentTime > 0)
            {
                switch (alphaSetting.componentType)
                {
                    case AlphaSetting.ComponentType.Image:
                        ImageOperate(GetTargetValue());
                        break;
                    case AlphaSetting.ComponentType.Text:
                        TextOperate(GetTargetValue());
                        break;
                    case AlphaSetting.ComponentType.CanvasGroup:
                        CanvasGroupOperate(GetTargetValue());
                        break;
                }
                currentTime -= Time.deltaTime;
                yield return null;
            }
            FlipCurrentStauts();
            StopCoroutine(AutoHideCoroutineOperat());
        }

        private void FlipCurrentStauts()
        {
            // Finishing a fade-out (Pop) optionally deactivates this object and queues a fade-in;
            // finishing a fade-in (Push) queues a fade-out.
            switch (currentStauts)
            {
                case CurrentStauts.Pop:
                    if (alphaSetting.hideOfTheEnd)
                    {
                        gameObject.SetActive(false);
                    }
                    currentStauts = CurrentStauts.Push;
                    break;
                case CurrentStauts.Push:
                    currentStauts = CurrentStauts.Pop;
                    break;
            }
        }

        private float GetTargetValue()
        {
            float targetValue = 0;
            switch (currentStauts)
            {
                case CurrentStauts.Pop:
                    targetValue = 0;
                    break;
                case CurrentStauts.Push:
                    targetValue = 1;
                    break;
            }
            return targetValue;
        }

        private void CanvasGroupOperate(float targetValue)
        {
            // Mathf.Lerp clamps its factor to 0..1, so a frame where deltaTime * transitionSpeed
            // reaches 1 snaps straight to the target.
            cg.alpha = Mathf.Lerp(cg.alpha, targetValue, Time.deltaTime * alphaSetting.transitionSpeed);
        }

        private void ImageOperate(float targetValue)
        {
            float newAlpha = Mathf.Lerp(image.color.a, targetValue, alphaSetting.transitionSpeed * Time.deltaTime);
            image.color = new Color(image.color.r, image.color.g, image.color.b, newAlpha);
        }

        private void TextOperate(float targetValue)
        {
            float newAlpha = Mathf.Lerp(text.color.a, targetValue, alphaSetting.transitionSpeed * Time.deltaTime);
            text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
        }

    }

    [System.Serializable]
    public class AlphaSetting
    {
        internal GameObject self;
        public ComponentType componentType;
        public float delayTime;
        /// <summary>
        /// Seconds the timed loop runs; transitionSpeed scales the per-frame Lerp factor and
        /// hideOfTheEnd deactivates the object after a fade-out.
        /// </summary>
        public float transitionTime = 1;
        public bool hideOfTheEnd = true;
        public float transitionSpeed = 5;

        public enum ComponentType
        {
            Image,
            Text,
            CanvasGroup,
        }
    }

    [System.Serializable]
    public class AutoHideSettings
    {
        public bool autoHide;
        public bool needToDestroy;
        public float destroyTime;
        public float delayTime = 0.5f;
    }
}
