/*
 * Shows the original pack's ending pictures one after another over looping music. Each picture is
 * faded in and held for seven seconds. Every picture but the last is then faded out and destroyed;
 * the last one stays, and the final text canvas is shown. A skip, or a press on A, B, C, Start or
 * Back, fades to the next object. The four directions are bound so they do nothing here.
 */
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Menu
{
    public class RomEndingScreensBehaviour : MonoBehaviour, IUIInputBinder, IInputBinder
    {
        [SerializeField] private GameObject nextObjectToActivate;
        [SerializeField] private GameObject finalTextCanvasObject;
        /// <summary>
        /// Reset every Update, so at most one accepted press per frame reaches FadeToNextObject.
        /// </summary>
        private bool inputPressedLastFrame;
        private SkippableUI skippable;

        private void OnEnable()
        {
            GlobalInput.IsActive = true;
            // Binding the directions to this object's empty handlers stops them from acting
            // elsewhere during the endings.
            GlobalInput.Instance.BindUI(this);
            GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Up, this);
            GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Down, this);
            GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Left, this);
            GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Right, this);

            // A new skip hook is made each time the object is enabled and cancelled on disable, so
            // no stale hook fires later.
            skippable = new SkippableUI(FadeToNextObject);
        }

        private void OnDisable()
        {
            skippable?.Cancel();
            skippable = null;
        }

        private IEnumerator Start()
        {
            var pack = ContentPacks.Get(ContentPacks.OriginalPackHash);
            // Music comes from ContentPacks.Original, while the pictures come from the pack found
            // by OriginalPackHash.
            MusicBehaviour.Instance.PlayAsync(ContentPacks.Original.GetMusic("M25"), ignoreIfAlreadyPlaying: true, loop: true);

            for (int i = 0; i < pack.endingScreens.Count; i++)
            {
                FadeCanvasLocator.Canvas.FadeIn(fadeTimeMultiplier: 1);
                // Each picture gets its own child object at the local origin, so it can be
                // destroyed once it has faded out.
                GameObject pictureObject = new GameObject("End screen " + i);
                pictureObject.transform.SetParent(transform);
                pictureObject.transform.localPosition = Vector3.zero;
                pack.endingScreens[i].Setup(pictureObject, null);
                yield return new WaitForSeconds(7);
                // The last picture is never faded or destroyed; the coroutine ends with it and the
                // final text on screen.
                if (i == pack.endingScreens.Count - 1)
                {
                    finalTextCanvasObject.SetActive(true);
                    yield break;
                }
                FadeCanvasLocator.Canvas.FadeOut(fadeTimeMultiplier: 1);
                // Two seconds of waiting gives the fade-out time to finish before the picture is
                // removed.
                yield return new WaitForSeconds(2);
                Destroy(pictureObject);
            }
        }

        private void FadeToNextObject()
        {
            // Deactivating the global input object stops any more presses during the transition.
            GlobalInput.Instance.gameObject.SetActive(false);
            // The final text fades only if a FadeTextBehaviour child exists; the null check allows
            // it to be absent.
            finalTextCanvasObject.GetComponentInChildren<FadeTextBehaviour>()?.FadeOut(1);            
            FadeCanvasLocator.Canvas.FadeOut(() =>
            {
                finalTextCanvasObject.SetActive(false);
                // Hides the whole parent hierarchy, this object included, before the next object
                // is shown.
                transform.parent.gameObject.SetActive(false);
                nextObjectToActivate.SetActive(true);
            }, fadeTimeMultiplier: 1);
        }

        private void Update()
        {
            inputPressedLastFrame = false;
        }

        public void OnUp(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnDown(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnLeft(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnRight(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnStart(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            OnBack(pressed, control);
        }

        public void OnBack(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            // Releases are ignored, and so is a second press in the same frame, since several
            // bound buttons share this handler.
            if (inputPressedLastFrame || !pressed)
                return;
            inputPressedLastFrame = true;
            FadeToNextObject();
        }
        public void OnChatPressed(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            // Chat stays available on the ending screens, provided a chat instance exists.
            ChatMonoBehaviour.Instance?.OpenChatInput();
        }

        public void OnSaveStatePressed(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnLoadStatePressed(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnTurboPressed(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnA(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            OnBack(pressed, control);
        }

        public void OnB(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            OnBack(pressed, control);
        }

        public void OnC(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
            OnBack(pressed, control);
        }

        public void OnX(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }

        public void OnY(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }
        public void OnZ(bool pressed, UnityEngine.InputSystem.InputControl control)
        {
        }
    }
}
