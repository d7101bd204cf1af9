/*
 * Shows one early-launch button per enemy path, at the screen edge nearest that path's first
 * point, and lets the local player start the next wave early. OnEnable builds the buttons once,
 * Update moves them every frame and merges any that overlap, and FixedUpdate enables them only
 * while the player's story allows a start at the current early ratio. LaunchProgress fills each
 * button's Progress image. AutoLaunch drives it from 0 toward 1, then plays the close animation
 * and destroys the launcher, and once removal has started, clicks are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using TDCore;
using UnityEngine;
using UnityEngine.UI;

namespace TDCore
{
    public partial class WaveLauncher : MonoBehaviour
    {
        /// <summary>
        /// Its rect size sets how far from the centre the buttons may sit.
        /// </summary>
        public RectTransform resolutionHandler;

        public float removeDelay = 0.5f;
        /// <summary>
        /// Border width as a fraction of the shorter side of that rect.
        /// </summary>
        [Range(0.05f, 0.45f)]
        public float borderOffset = 0.05f;

        
        /// <summary>
        /// Stored clamped to 0..1; the setter also writes the value into every button's Progress
        /// fill image and skips buttons that have none.
        /// </summary>
        private float launchProgress = 1f;
        public float LaunchProgress
        {
            get { return launchProgress; }
            set
            {
                launchProgress = Mathf.Clamp01(value);
                foreach (var positionAndButton in positions)
                {
                    var progressImage = positionAndButton.Key.Find<Image>("Progress");
                    if (progressImage == null) continue;
                    progressImage.fillAmount = launchProgress;
                }
            }
        }

        /// <summary>
        /// The unfinished share of the countdown: a progress of 0.3 gives 0.7. It is passed to the
        /// story check and to the player when a wave is forced.
        /// </summary>
        public float EarlyRatio
        {
            get
            {
                return 1f - LaunchProgress;
            }
        }

        /// <summary>
        /// False when there is no local player or no story for that player's team.
        /// </summary>
        private bool CanStartNextWave
        {
            get
            {
                if (PlayerController.LocalInstance == null) return false;
                StoryController story = StoryController.GetStory(PlayerController.LocalInstance.Team);
                return story && story.CanStartNextWave(EarlyRatio);
            }
        }

        private bool _removing = false;
        private Camera _mainCamera;

        /// <summary>
        /// Exponent of the norm that pushes buttons onto the border; 5 gives a rounded square
        /// instead of a circle.
        /// </summary>
        private const float buttonNormPower = 5f;
        private Vector2 _maxOffset;

        /// <summary>
        /// Maps each button's RectTransform to the world point it tracks.
        /// </summary>
        private Dictionary<RectTransform, Vector3> positions = new Dictionary<RectTransform, Vector3>();

        private void OnEnable()
        {
            // The buttons already exist, so re-enabling does not create a second set.
            if (positions.Count > 0) return;

            var size = resolutionHandler.rect.size;
            _mainCamera = Camera.main;
            // With a 1920 by 1080 rect and a borderOffset of 0.05, minOffset is 54 and _maxOffset
            // is (906, 486) from the centre.
            float minOffset = Mathf.Min(size.x, size.y) * borderOffset;
            _maxOffset = size * 0.5f - new Vector2(minOffset, minOffset);


            StoryController story = StoryController.GetStory(null);



            IEnumerable<PathsContainer> targetPathContainers;

            // Uses only the story's path container when there is one, otherwise every registered
            // container.
            if (story && story.pathsContainer)
            {
                targetPathContainers = new PathsContainer[] { story.pathsContainer };
            }
            else
            {
                targetPathContainers = PathsContainer.Instances.Values;
            }

            foreach (var container in targetPathContainers)
            {
                foreach (var path in container)
                {
                    var buttonObject = Instantiate(buttonPrefab, transform);
                    var btn = buttonObject.GetComponent<Button>();
                    if (btn != null)
                    {
                        btn.onClick.AddListener(ForceStartWave);
                    }
                    var rectTransform = buttonObject.GetComponent<RectTransform>();
                    // Each button tracks the first point of its path.
                    positions[rectTransform] = path[0];
                }
            }

            ArrangeButtons();
        }

        private void FixedUpdate()
        {
            // Read once per step so that all buttons share the same answer.
            bool canStart = CanStartNextWave;

            foreach (var button in positions.Keys)
            {
                var selectableButton = button.GetComponent<Button>();
                if (selectableButton)
                {
                    selectableButton.interactable = canStart;
                }
            }
        }

        private void Update()
        {
            ArrangeButtons();
        }

        private void ArrangeButtons()
        {
            // All buttons are placed and shown first, and overlaps are resolved afterwards.
            foreach (var positionAndButton in positions)
            {
                positionAndButton.Key.anchoredPosition = GetButtonAnchorPosition(positionAndButton.Value);
                positionAndButton.Key.gameObject.SetActive(true);
            }

            var prefabRect = buttonPrefab.GetComponent<RectTransform>();
            // The prefab's width times its height serves as the squared distance limit, so for a
            // 100 by 100 button, centres closer than 100 pixels overlap.
            float sqrDistance = prefabRect.rect.width * prefabRect.rect.height;

            foreach (var firstButton in positions.Keys)
            {
                foreach (var secondButton in positions.Keys)
                {
                    // Stopping at itself limits each button to the ones enumerated before it, so
                    // each pair is checked only once.
                    if (firstButton == secondButton) break;

                    bool isTooSlose = (firstButton.anchoredPosition - secondButton.anchoredPosition).sqrMagnitude < sqrDistance;

                    // When two visible buttons overlap, the later one is hidden and the earlier
                    // one moves to their midpoint.
                    if (isTooSlose && firstButton.gameObject.activeSelf && secondButton.gameObject.activeSelf)
                    {
                        firstButton.gameObject.SetActive(false);
                        secondButton.anchoredPosition += (firstButton.anchoredPosition - secondButton.anchoredPosition) * 0.5f;
                        break;
                    }
                }
            }
        }

        private Vector2 GetButtonAnchorPosition(Vector3 position)
        {
            // Maps the viewport point from 0..1 to -1..1 and clamps it into the unit circle.
            Vector2 res = Vector2.ClampMagnitude((Vector2)_mainCamera.WorldToViewportPoint(position) * 2f - Vector2.one, 1f);
            // Dividing by the 5-norm puts the point on the border curve: (0.5, 0) has a norm of
            // 0.5 and becomes (1, 0), which lands on the right edge at _maxOffset.x.
            res /= Mathf.Pow(Mathf.Pow(Mathf.Abs(res.x), buttonNormPower)
                + Mathf.Pow(Mathf.Abs(res.y), buttonNormPower), 1f / buttonNormPower);
            return Vector2.Scale(res, _maxOffset);
        }

        public void AutoLaunch(float duration)
        {
            StartCoroutine(AutoLaunchRoutine(duration));
        }

        private IEnumerator AutoLaunchRoutine(float duration)
        {
            // Progress grows by frame time, so the last value set is just below 1 before the
            // launcher closes.
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                LaunchProgress = t / duration;
                yield return null;
            }

            DestroyAnimated();
        }



        private void ForceStartWave()
        {
            // Clicks made during the closing animation are ignored.
            if (_removing) return;
            var player = PlayerController.LocalInstance;
            if (player)
            {
                player.WaveStartNext(EarlyRatio);
            }
        }

        public void DestroyAnimated()
        {
            if (_removing) return;
            var anims = GetComponentsInChildren<Animator>();
            // An inactive launcher cannot play its close animation, so it is destroyed at once.
            if (anims == null || !gameObject.activeSelf)
            {
                Destroy(gameObject);
                return;
            }

            foreach (var anim in anims)
            {
                anim.SetTrigger("close");
            }

            // The object stays for removeDelay seconds so the close animations can play; the flag
            // set next makes later calls return early.
            Destroy(gameObject, removeDelay);
            _removing = true;
        }
    }

}
