/*
 * Picks, at timed intervals, the single interactable nearest to the player, camera or mouse and
 * lets input run it. In Update, a countdown re-reads every object tagged "Interact" into the
 * static list `objects`. A second countdown clears `current` and rebuilds it through the chosen
 * detection mode; each candidate must pass a range check, an optional facing check and a
 * line-of-sight check against the blocking tags and layers. Update then compares `current` with
 * `lastInteraction` to play enter or leave audio and raise the static events. Key-up, button-up or
 * GUI clicks call Interact, which is rate-limited and calls `current.Run()`.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace WelleNex.InteractionKit
{
    /// <summary>
    /// The static fields and events below are shared by all instances, and `com` points at the last
    /// instance that ran Awake. With more than one instance in a scene, they overwrite each other's
    /// `current` on every detection pass.
    /// </summary>
    public class InteractionKit : MonoBehaviour
    {
        #region InteractionKit SETUP

        /// <summary>
        /// Camera and custom raycasts cast along an object's forward axis. Distance modes test
        /// every tagged object against the player object, optionally also checking that it is in
        /// front. Mouse modes cast through the cursor from the resolved camera.
        /// </summary>
        public enum DetectionMode
        {
            CameraRaycast3D,
            CustomRaycast3D,
            Distance3D,
            DistanceAndDirection3D,
            Distance2D,
            DistanceAndDirection2D,
            MouseRaycast3D,
            MouseRaycast2D,
        }

        /// <summary>
        /// Chooses how the 2D facing check learns whether the player faces right: from the sign of
        /// its local X scale, or from the flipX of a sprite renderer found by name.
        /// </summary>
        public enum DirectionMode2D
        {
            LocalScaleX,
            SpriteRendererFlipX
        }
        
        /// <summary>
        /// Snapshot of objects tagged "Interact", refreshed every secondsUntilObjectsAreUpdated.
        /// Entries can become null if objects are destroyed between refreshes, so readers check
        /// each entry for null.
        /// </summary>
        public static GameObject[] objects;
        /// <summary>
        /// Interact chosen by the latest detection pass, or null. Each pass clears it first and
        /// then keeps the closest candidate that passes every check.
        /// </summary>
        public static Interact current;
        /// <summary>
        /// Value of `current` at the last change check in Update. Comparing the two is how enter
        /// and leave transitions are detected.
        /// </summary>
        private Interact lastInteraction;
        public static Transform currentParent;
        /// <summary>
        /// Set in Awake. The static UpdateInteractionObjects reaches the instance through it and
        /// only logs if no instance has awakened.
        /// </summary>
        public static InteractionKit com = null;

        public static bool canInteract;
        private Camera mainCamera;
        [Header("Interaction System")]
        public bool interactionIsEnabled = true;

        [Header("Detection System Setup")]
        public DetectionMode detectionMode;
        /// <summary>
        /// Added as a world-space Y offset to the ray origin in the camera, custom and distance
        /// modes. In the distance modes it moves only the line-of-sight ray, not the range
        /// measurement.
        /// </summary>
        public float raycastVerticalOffset = 0;

        [Header("Player & Camera Setup")]
        public string customCameraName = "Main Camera";
        /// <summary>
        /// Transform used as the ray origin in CustomRaycast3D and as the measuring point in every
        /// distance mode. If Start cannot find it, those modes select nothing.
        /// </summary>
        public string customObjectName = "Player";
        /// <summary>
        /// Length of the forward raycast in the camera and custom modes. The mouse modes cast
        /// without a limit.
        /// </summary>
        public float maxRaycastDistance = 10;
        /// <summary>
        /// Full cone width for the 3D facing check. Half of it is compared against the approximate
        /// angle computed in IsLookingAtObject3D.
        /// </summary>
        [Range(1, 90)] public float interactionAngle = 45;


        [Header("2D Direction Setup")]
        public DirectionMode2D directionMode2D = DirectionMode2D.SpriteRendererFlipX;
        /// <summary>
        /// Name of the object whose SpriteRenderer drives the SpriteRendererFlipX facing mode. If
        /// it is not resolved, that mode's facing check fails for every target.
        /// </summary>
        public string findDirectionalSpriteRenderer = string.Empty;
        private SpriteRenderer directionalSpriteRenderer;
        [Header("Collisions")]
        public int intBlockLayers;
        /// <summary>
        /// Any collider on one of these layers that lies between the origin and the target blocks
        /// the interaction.
        /// </summary>
        public LayerMask blockLayers;
        /// <summary>
        /// Colliders whose tag equals any entry block in the same way as blockLayers. The tag check
        /// runs before the layer check.
        /// </summary>
        public string[] blockTags = new string[] { string.Empty };
        private RaycastHit[] rfoHits;
        private RaycastHit[] hits;
        private RaycastHit2D[] hits2D;
        private RaycastHit2D[] rayHits2D;
        /// <summary>
        /// Child transform that is repositioned and rotated before each line-of-sight cast, so that
        /// its forward axis gives the ray direction.
        /// </summary>
        private Transform rcHelper;

        [Header("Input Triggers")]
        public Button triggerWithGuiButton;
        public KeyCode triggerWithKeycode;
        /// <summary>
        /// Axis or button name from the input manager. When both a key code and this name are set,
        /// the key code is checked first.
        /// </summary>
        public string triggerWithInputGetButton = string.Empty;
        /// <summary>
        /// Minimum number of seconds between two accepted triggers; see Interact.
        /// </summary>
        public float triggerTimeout = 0.5f;

        [Header("Audio")]
        public AudioClipSetup playWhenEnteringInteractionArea;
        public AudioClipSetup playWhenLeavingInteractionArea;
        public AudioClipSetup playWhenTriggeringInteraction;
        /// <summary>
        /// Plays the trigger sound. Start reuses an AudioSource already on this object or adds one.
        /// </summary>
        public AudioSource useThisAudioSourceTrigger;
        /// <summary>
        /// Plays the enter and leave sounds. Start always adds a separate source for it, so these
        /// sounds never cut off the trigger sound.
        /// </summary>
        public AudioSource useThisAudioSourceFoundLost;

        [Header("Options")]
        public float secondsUntilObjectsAreUpdated = 5;
        /// <summary>
        /// Interval between detection passes, so `current` can lag movement by up to this many
        /// seconds.
        /// </summary>
        public float secondsUntilDistancesAreUpdated = 0.333f;

        [Header("Debug")]
        public bool debugRaycasts = false;
        public bool debugCollisions = false;
        public bool debugLogic = false;
        public bool debugActions = true;

        public delegate void InteractionChanged();
        /// <summary>
        /// Static events raised from Update and Interact. Subscribers attach from elsewhere and are
        /// called synchronously on the main thread.
        /// </summary>
        public static event InteractionChanged OnInteractionChanged;
        public delegate void InteractionLost();
        public static event InteractionLost OnInteractionLost;
        public delegate void InteractionTriggered();
        public static event InteractionTriggered OnInteractionTriggered;



        #endregion


        #region CUSTOM UPDATE (which determines closest InteractObject)

        private Transform customObject;
        /// <summary>
        /// Both countdowns start at 0, so the first Update reads the object list and runs a
        /// detection pass at once.
        /// </summary>
        private float objectCountdown;
        private float distanceCountdown;
        /// <summary>
        /// Best distance found so far in the running pass. Each pass resets it to 10000, so a
        /// candidate 10000 units or farther away is never chosen.
        /// </summary>
        private float closest;
        private Interact goInteract;
        private float distance;
        public int tab;
        public int audioTab;

        #endregion

        #region AUDIO
        /// <summary>
        /// Handles of the running fade-and-play coroutines, one per audio source. They are kept so
        /// that a new sound can stop the previous coroutine on the same channel.
        /// </summary>
        private Coroutine playAudioTransitionCoroutine;
        private Coroutine playAudioTriggerCoroutine;
        #endregion


        /// <summary>
        /// Zeroing the countdown makes the next Update re-read the tagged objects. That only
        /// happens while a camera is resolved.
        /// </summary>
        public void UpdateObjectsNow()
        {
            objectCountdown = 0;
        }

        /// <summary>
        /// Static entry point for code without a reference to the component. It reaches the last
        /// awakened instance through `com`.
        /// </summary>
        public static void UpdateInteractionObjects()
        {
            if (com != null)
            {
                com.UpdateObjectsNow();
            }
            else
            {
                Debug.Log("INTERACTION KIT: InteractionKit.com could not be found.");
            }
        }

        /// <summary>
        /// Raises OnInteractionChanged even though `current` has not changed, so listeners can
        /// redraw.
        /// </summary>
        public void ForceIconUpdate()
        {
            if (OnInteractionChanged != null)
            {
                OnInteractionChanged();
            }
        }

        /// <summary>
        /// Registers the instance, renames its GameObject and creates the child used to aim the
        /// line-of-sight rays.
        /// </summary>
        public void Awake()
        {
            // A later instance's Awake replaces this reference.
            com = this;

            gameObject.name = "InteractionKit";

            // Parented under this object and reused by every line-of-sight method. A scratch
            // transform avoids building a rotation by hand.
            rcHelper = new GameObject("InteractionKit Raycast Helper").transform;
            rcHelper.parent = transform;
            Transform origin = new GameObject("Origin").transform;
            origin.parent = transform;
            origin.position = Vector3.zero;
            origin.rotation = Quaternion.identity;


            // Outside the editor, both debug flags are forced off whatever the inspector says.
            if (!Application.isEditor)
            {
                debugRaycasts = false;
                debugCollisions = false;
            }
        }

        /// <summary>
        /// Runs once before the first Update. It resolves the audio sources, camera, player object
        /// and sprite renderer by name, and wires the GUI button.
        /// </summary>
        public void Start()
        {
            // The trigger source may share an existing AudioSource on this object.
            if (useThisAudioSourceTrigger == null)
            {
                if (gameObject.GetComponent<AudioSource>() != null)
                {
                    useThisAudioSourceTrigger = gameObject.GetComponent<AudioSource>();
                }
                else
                {
                    useThisAudioSourceTrigger = gameObject.AddComponent<AudioSource>();
                }
            }

            // An AudioSource is added here even when one already exists, so found/lost playback
            // has a source of its own.
            if (useThisAudioSourceFoundLost == null)
            {
                useThisAudioSourceFoundLost = gameObject.AddComponent<AudioSource>();
            }


            // Find is evaluated up to three times here; the camera is resolved only once.
            if (customCameraName != string.Empty && GameObject.Find(customCameraName) != null && GameObject.Find(customCameraName).GetComponent<Camera>() != null)
            {
                mainCamera = GameObject.Find(customCameraName).GetComponent<Camera>();
            }
            else if (Camera.main != null)
            {
                mainCamera = Camera.main;
            }

            if (customObjectName != string.Empty && GameObject.Find(customObjectName) != null)
            {
                customObject = GameObject.Find(customObjectName).transform;
            }

            if (findDirectionalSpriteRenderer != string.Empty && GameObject.Find(findDirectionalSpriteRenderer) != null && GameObject.Find(findDirectionalSpriteRenderer).GetComponent<SpriteRenderer>() != null)
            {
                directionalSpriteRenderer = GameObject.Find(findDirectionalSpriteRenderer).GetComponent<SpriteRenderer>();
            }

            // Initial object list. Update refreshes it again on its first frame because
            // objectCountdown starts at 0.
            objects = GameObject.FindGameObjectsWithTag("Interact");

            if (triggerWithGuiButton != null)
            {
                // The GUI button goes through the same Interact path as the keyboard, so the
                // timeout applies to clicks as well.
                triggerWithGuiButton.onClick.AddListener(Interact);
            }
        }

        /// <summary>
        /// The order matters: refresh the list, run a detection pass if it is due, check for a
        /// change against lastInteraction, then handle input. The change check and any trigger in a
        /// frame therefore always see that frame's `current`.
        /// </summary>
        public void Update()
        {

            // Without a camera no detection runs, even in distance modes that do not use it. The
            // else branch retries Camera.main every frame.
            if (mainCamera != null)
            {

                if (objectCountdown > 0)
                {
                    objectCountdown -= Time.deltaTime;
                }
                else
                {
                    // Re-reads the list when the countdown reaches zero or below, then restarts
                    // the wait.
                    objectCountdown = secondsUntilObjectsAreUpdated;
                    objects = GameObject.FindGameObjectsWithTag("Interact");
                }

                if (objects != null && objects.Length > 0)
                {
                    if (distanceCountdown > 0)
                    {
                        distanceCountdown -= Time.deltaTime;
                    }
                    else
                    {
                        // Between passes, `current` keeps its value from the last pass.
                        distanceCountdown = secondsUntilDistancesAreUpdated;
                        closest = 10000;
                        // Clearing `current` without re-showing its hidden icon is deliberate. If
                        // the same object is chosen again its icon stays hidden; if not, the
                        // change check below re-shows it.
                        current = null;
                        currentParent = null;

                        // With interaction disabled, the pass still clears `current`, so the
                        // change check reports it as lost.
                        if (interactionIsEnabled)
                        {
                            if (detectionMode == DetectionMode.CameraRaycast3D)
                            {
                                if (mainCamera != null)
                                {
                                    RaycastFromObject(mainCamera.transform, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.CustomRaycast3D)
                            {
                                if (customObject != null)
                                {
                                    RaycastFromObject(customObject, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.Distance3D)
                            {
                                if (customObject)
                                {
                                    DetermineWithProximity(false, true, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.DistanceAndDirection3D)
                            {
                                if (customObject)
                                {
                                    DetermineWithProximity(true, true, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.Distance2D)
                            {
                                if (customObject)
                                {
                                    DetermineWithProximity(false, false, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.DistanceAndDirection2D)
                            {
                                if (customObject)
                                {
                                    DetermineWithProximity(true, false, new Vector3(0, raycastVerticalOffset, 0));
                                }
                            }
                            else if (detectionMode == DetectionMode.MouseRaycast3D)
                            {
                                if (mainCamera != null)
                                {
                                    RaycastFromMouse3D();
                                }
                            }
                            else if (detectionMode == DetectionMode.MouseRaycast2D && mainCamera != null)
                            {
                                RaycastFromMouse2D();
                            }
                        }
                    }
                }
                else
                {
                    // With no tagged objects, `current` is cleared every frame, not just on pass
                    // frames.
                    current = null;
                    currentParent = null;
                }

            }
            else
            {
                // While no camera is found, `current` stays null.
                mainCamera = Camera.main;
                current = null;
                currentParent = null;
            }



            // A direct switch from one interactable to another counts as entering. It plays the
            // enter sound and raises OnInteractionChanged, not OnInteractionLost.
            if (lastInteraction != current)
            {
                if (current != null)
                {
                    PlayAudio(playWhenEnteringInteractionArea);
                    if (OnInteractionChanged != null)
                    {
                        OnInteractionChanged();
                    }
                }
                else if (current == null)
                {
                    PlayAudio(playWhenLeavingInteractionArea);
                    if (OnInteractionLost != null)
                    {
                        OnInteractionLost();
                    }
                }

                // Re-shows the game icon of the interactable that was current before, since
                // selection hid it.
                if (lastInteraction != null && lastInteraction.hideGameIcon != null)
                {
                    lastInteraction.hideGameIcon.SetActive(true);
                }

                // Recorded only on a change, so each transition fires its audio and event once.
                lastInteraction = current;
            }

            // Uses key-up and button-up, so holding the input triggers once, on release.
            if (triggerWithKeycode != KeyCode.None && Input.GetKeyUp(triggerWithKeycode))
            {
                Interact();
            }
            else if (triggerWithInputGetButton != string.Empty && Input.GetButtonUp(triggerWithInputGetButton))
            {
                Interact();
            }
        }


        #region AUDIO HANDLING
        /// <summary>
        /// Serializable so that the inspector can edit one clip, volume, pitch and loop setting per
        /// sound.
        /// </summary>
        [System.Serializable]
        public class AudioClipSetup
        {
            public AudioClip clip;
            [Range(0, 1)] public float volume = 1.0f;
            public float pitch = 1.0f;
            public bool loop = false;
        }

        /// <summary>
        /// Trigger sounds go to the trigger source and all other sounds to the found/lost source.
        /// Starting a sound stops the coroutine still fading or starting the previous one on the
        /// same channel.
        /// </summary>
        private void PlayAudio(AudioClipSetup acs, bool isTrigger = false)
        {
            if (acs != null)
            {
                if (isTrigger)
                {
                    if (playAudioTriggerCoroutine != null)
                    {
                        StopCoroutine(playAudioTriggerCoroutine);
                    }

                    playAudioTriggerCoroutine = StartCoroutine(PlayAudioTrigger(acs.clip, acs.volume, acs.pitch, acs.loop));
                }
                else
                {
                    if (playAudioTransitionCoroutine != null)
                    {
                        StopCoroutine(playAudioTransitionCoroutine);
                    }

                    playAudioTransitionCoroutine = StartCoroutine(PlayAudioTransition(acs.clip, acs.volume, acs.pitch, acs.loop));
                }
            }
        }

        /// <summary>
        /// If the source is already playing, it fades out before the new clip starts. A null clip
        /// only fades out and stops what is playing.
        /// </summary>
        private IEnumerator PlayAudioTransition(AudioClip clip, float volume = 1, float pitch = 1, bool loop = false)
        {
            if (useThisAudioSourceFoundLost.isPlaying)
            {
                float originalAudioTransitionVolume = useThisAudioSourceFoundLost.volume;

                // Each frame removes half of the starting volume. Starting at 0.8, the volume goes
                // 0.8, 0.4, then about 0, so the sound stops after two frames. A starting volume
                // at or below 0.01 skips the fade and stops at once.
                while (useThisAudioSourceFoundLost.volume > 0.01f)
                {
                    useThisAudioSourceFoundLost.volume -= originalAudioTransitionVolume * 0.5f;
                    yield return 0;
                }

                useThisAudioSourceFoundLost.Stop();
            }

            // The clip's own volume, pitch and loop overwrite whatever the fade left on the
            // source.
            if (useThisAudioSourceFoundLost != null && clip != null)
            {
                useThisAudioSourceFoundLost.clip = clip;
                useThisAudioSourceFoundLost.volume = volume;
                useThisAudioSourceFoundLost.pitch = pitch;
                useThisAudioSourceFoundLost.loop = loop;
                useThisAudioSourceFoundLost.Play();
            }
        }

        /// <summary>
        /// Same fade-then-play sequence as PlayAudioTransition, applied to the trigger source.
        /// </summary>
        private IEnumerator PlayAudioTrigger(AudioClip clip, float volume = 1, float pitch = 1, bool loop = false)
        {
            if (useThisAudioSourceTrigger.isPlaying)
            {
                float originalAudioTriggerVolume = useThisAudioSourceTrigger.volume;

                while (useThisAudioSourceTrigger.volume > 0.01f)
                {
                    useThisAudioSourceTrigger.volume -= originalAudioTriggerVolume * 0.5f;
                    yield return 0;
                }

                useThisAudioSourceTrigger.Stop();
            }

            if (useThisAudioSourceTrigger != null && clip != null)
            {
                useThisAudioSourceTrigger.clip = clip;
                useThisAudioSourceTrigger.volume = volume;
                useThisAudioSourceTrigger.pitch = pitch;
                useThisAudioSourceTrigger.loop = loop;
                useThisAudioSourceTrigger.Play();
            }
        }
        #endregion


        private float lastInteractionTime;
        /// <summary>
        /// Runs `current` only if something is selected and the timeout has passed since the last
        /// accepted trigger. Rejected calls do not restart the timer.
        /// </summary>
        private void Interact()
        {
            // With a timeout of 0.5 and a last trigger at 3.0 s, a press at 3.4 s is ignored and
            // one at 3.6 s runs. Because lastInteractionTime starts at 0, nothing can trigger
            // during the first 0.5 s after the level loads.
            if (current != null && Time.timeSinceLevelLoad > lastInteractionTime + triggerTimeout)
            {
                lastInteractionTime = Time.timeSinceLevelLoad;

                PlayAudio(playWhenTriggeringInteraction, true);
                current.Run();

                if (OnInteractionTriggered != null)
                {
                    OnInteractionTriggered();
                }
            }
        }


        #region RAYCAST & COLLISION DETECTION
        private GameObject iGO;

        /// <summary>
        /// Checks every tagged object against the player object. Range is measured to the tagged
        /// object's parent, and the candidate must be within the Interact's activeDistance and
        /// closer than the best so far. When useDotProduct is set it must also be in front of the
        /// player, and it must always have an unblocked line of sight. use3D selects the 3D or 2D
        /// version of each check.
        /// </summary>
        private void DetermineWithProximity(bool useDotProduct = true, bool use3D = true, Vector3 customOffset = default(Vector3))
        {
            for (int i = 0; i < objects.Length; i++)
            {
                iGO = objects[i];

                if (iGO != null && iGO.transform.parent != null && iGO.GetComponent<Interact>() != null && iGO.GetComponent<Interact>().enabled)
                {
                    goInteract = iGO.GetComponent<Interact>();
                    // Measured from the player's pivot without the vertical offset, while the
                    // line-of-sight ray below starts at the offset position.
                    distance = Vector3.Distance(customObject.position, iGO.transform.parent.position);

                    // Example: at distance 3 with activeDistance 4, the candidate passes if
                    // nothing closer than 3 was chosen earlier in this pass.
                    if (distance < goInteract.activeDistance && distance < closest)
                    {

                        // The cheap facing test runs before the raycast, so objects behind the
                        // player cost no physics query.
                        if (!useDotProduct || ((use3D && IsLookingAtObject3D(customObject, iGO.transform.parent.position, interactionAngle)) || (!use3D && IsLookingAtObject2D(customObject, iGO.transform.parent.position))))
                        {

                            // `&&` binds tighter than `||`, so this reads as (3D and 3D check) or
                            // (2D and 2D check).
                            if (use3D && ProximityObjectHasLineOfSightWithInteractionObject3D(iGO.transform.parent, customOffset) || (!use3D && ProximityObjectHasLineOfSightWithInteractionObject2D(iGO.transform.parent, customOffset)))
                            {
                                if (iGO.transform.parent != null)
                                {
                                    // The previous best is replaced, so its icon is shown again
                                    // before the new one is hidden. At most one icon stays hidden.
                                    if (current != null && current.hideGameIcon != null)
                                    {
                                        current.hideGameIcon.SetActive(true);
                                    }
                                    closest = distance;
                                    current = goInteract;
                                    currentParent = iGO.transform.parent;

                                    if (current.hideGameIcon != null)
                                    {
                                        current.hideGameIcon.SetActive(false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #region DOT PRODUCTS FOR CHECKING ANGLE, IF NEEDED
        private float checkAngle;
        private float dot;
        private float viewAngle;

        /// <summary>
        /// Approximates the angle as (1 - dot) * 90 instead of acos. Straight ahead gives 0,
        /// perpendicular gives 90 and straight behind gives 180. The target passes when this value
        /// is at most half the cone.
        /// </summary>
        private bool IsLookingAtObject3D(Transform looker, Vector3 targetPos, float fovAngle)
        {
            // Clamped just below 180, so half the cone stays under 90 and targets to the side or
            // behind are never accepted.
            if (fovAngle >= 180)
            {
                fovAngle = 179.9f;
            }

            checkAngle = Mathf.Min(fovAngle, 359.9999f) / 2;
            dot = Vector3.Dot(looker.forward, (targetPos - looker.position).normalized);
            // With interactionAngle 45, half is 22.5, so the dot must be at least 0.75. That is a
            // true angle of about 41 degrees, wider than the 22.5 degrees the setting suggests.
            viewAngle = (1 - dot) * 90;

            if (viewAngle <= checkAngle)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the X positions matter. Facing right accepts targets at or to the right of the
        /// player, and facing left accepts targets strictly to the left.
        /// </summary>
        private bool IsLookingAtObject2D(Transform looker, Vector3 targetPos)
        {
            if (directionMode2D == DirectionMode2D.LocalScaleX)
            {
                // A scale of exactly 0 counts as facing right.
                if (looker.localScale.x >= 0 && looker.position.x <= targetPos.x)
                {
                    return true;
                }
                else if (looker.localScale.x < 0 && looker.position.x > targetPos.x)
                {
                    return true;
                }
            }
            else if (directionMode2D == DirectionMode2D.SpriteRendererFlipX && directionalSpriteRenderer != null)
            {
                // flipX false counts as facing right.
                if (!directionalSpriteRenderer.flipX && looker.position.x <= targetPos.x)
                {
                    return true;
                }
                else if (directionalSpriteRenderer.flipX && looker.position.x > targetPos.x)
                {
                    return true;
                }
            }
            // Also reached in SpriteRendererFlipX mode when no sprite renderer was found, so every
            // target fails the facing check.
            return false;
        }
        #endregion

        /// <summary>
        /// Casts from the player (plus offset) toward the target's pivot, with a length equal to
        /// the distance between them. Any hit with a blocking tag or layer returns false. Without a
        /// player or target it also returns false.
        /// </summary>
        private bool ProximityObjectHasLineOfSightWithInteractionObject3D(Transform to, Vector3 customOffset = default(Vector3))
        {

            if (customObject != null && to != null)
            {
                // LookAt aims the helper's forward axis from the offset origin at the target, and
                // that axis becomes the ray direction.
                rcHelper.position = customObject.position + customOffset;
                rcHelper.LookAt(to);


                // RaycastAll returns the hits in no guaranteed order. Any single blocking hit is
                // enough, so the order does not matter.
                hits = Physics.RaycastAll(customObject.position + customOffset, rcHelper.TransformDirection(Vector3.forward), Vector3.Distance(customObject.position + customOffset, to.position));

                for (int i = 0; i < hits.Length; i++)
                {
                    if (blockTags.Length > 0)
                    {
                        for (int y = 0; y < blockTags.Length; y++)
                        {
                            if (hits[i].transform.tag == blockTags[y])
                            {
                                if (debugCollisions)
                                {
                                    Debug.Log("INTERACTION: Blocked By Tag ( " + blockTags[y] + " ) On: " + hits[i].transform.gameObject.name);
                                }
                                return false;
                            }
                        }
                    }

                    // Tests the hit's layer bit against the mask. A collider on layer 8 gives bit
                    // 256, so it blocks when layer 8 is in blockLayers.
                    if (((1 << hits[i].transform.gameObject.layer) & blockLayers) != 0)
                    {
                        if (debugCollisions)
                        {
                            Debug.Log("INTERACTION: Blocked By Layer On: " + hits[i].transform.gameObject.name);
                        }
                        return false;
                    }

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The 2D counterpart of the proximity line-of-sight check. It uses Physics2D, so the
        /// Vector3 origin and direction are converted to Vector2 and Z is dropped.
        /// </summary>
        private bool ProximityObjectHasLineOfSightWithInteractionObject2D(Transform to, Vector3 customOffset = default(Vector3))
        {
            if (customObject != null && to != null)
            {
                rcHelper.position = customObject.position + customOffset;
                rcHelper.LookAt(to);

                // The length uses Vector2.Distance, so any Z difference between player and target
                // does not count.
                hits2D = Physics2D.RaycastAll(customObject.position + customOffset, rcHelper.TransformDirection(Vector3.forward), Vector2.Distance(customObject.position + customOffset, to.position));

                for (int i = 0; i < hits2D.Length; i++)
                {
                    if (blockTags.Length > 0)
                    {
                        for (int y = 0; y < blockTags.Length; y++)
                        {
                            if (hits2D[i].transform.tag == blockTags[y])
                            {
                                if (debugCollisions)
                                {
                                    Debug.Log("INTERACTION: Blocked By Tag ( " + blockTags[y] + " ) On: " + hits2D[i].transform.gameObject.name);
                                }
                                return false;
                            }
                        }
                    }

                    if (((1 << hits2D[i].transform.gameObject.layer) & blockLayers) != 0)
                    {
                        if (debugCollisions)
                        {
                            Debug.Log("INTERACTION: Blocked By Layer On: " + hits2D[i].transform.gameObject.name);
                        }
                        return false;
                    }

                }
                return true;
            }
            return false;
        }

        #region VARIABLES BOUNDED TO RaycastFromObject
        private RaycastHit hit;
        private Interact findInteraction;
        private Transform findChild;
        private Transform findChildOfChild;
        #endregion

        /// <summary>
        /// Casts along the given transform's forward axis and, for each hit collider, looks for an
        /// Interact on the hit object's children or grandchildren. The nearest such Interact,
        /// measured to its parent, that also has line of sight becomes current.
        /// </summary>
        private void RaycastFromObject(Transform raycastFrom, Vector3 customOffset = default(Vector3))
        {
            if (raycastFrom != null)
            {
                // The offset is in world space, so it shifts the origin straight up whatever the
                // transform's rotation.
                rfoHits = Physics.RaycastAll(raycastFrom.position + customOffset, raycastFrom.forward, maxRaycastDistance);

                for (int i = 0; i < rfoHits.Length; i++)
                {
                    hit = rfoHits[i];

                    // The hit distance, not the distance to the Interact's parent, is compared
                    // with activeDistance when searching.
                    findInteraction = FindInteractionFromTransform(hit.transform, hit.distance);

                    if (findInteraction != null && findInteraction.transform.parent != null)
                    {
                        // The ranking distance uses the Interact's parent position, so it can
                        // differ from hit.distance.
                        distance = Vector3.Distance(raycastFrom.position + customOffset, findInteraction.transform.parent.position);

                        if (distance < closest)
                        {
                            // The line-of-sight ray runs along the forward axis up to the distance
                            // from the origin to the hit object's pivot, not to the hit point.
                            if (ObjectHasLineOfSightWithInteractionObject(raycastFrom, hit.transform, customOffset))
                            {
                                if (current != null && current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(true);
                                }
                                closest = distance;
                                current = findInteraction;
                                currentParent = findInteraction.transform.parent;

                                if (current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches only the children of obj and their children, never obj itself or deeper levels.
        /// It checks each child and then that child's children before moving to the next child. It
        /// returns the first enabled Interact whose activeDistance is greater than currentDistance,
        /// or any enabled one when ignoreDistance is set, and returns null if none qualifies.
        /// </summary>
        private Interact FindInteractionFromTransform(Transform obj, float currentDistance, bool ignoreDistance = false)
        {
            if (obj != null && obj.childCount > 0)
            {
                for (int i = 0; i < obj.childCount; i++)
                {
                    findChild = obj.GetChild(i);
                    if (findChild.GetComponent<Interact>() != null && findChild.GetComponent<Interact>().enabled)
                    {
                        // A strict comparison: a hit exactly at activeDistance does not count.
                        if (ignoreDistance || currentDistance < findChild.GetComponent<Interact>().activeDistance)
                        {
                            return findChild.GetComponent<Interact>();

                        }
                    }
                    // Reached even when this child had an Interact that was out of range, so a
                    // grandchild with a longer range can still match.
                    if (findChild.childCount > 0)
                    {
                        for (int a = 0; a < findChild.childCount; a++)
                        {
                            findChildOfChild = findChild.GetChild(a);
                            if (findChildOfChild.GetComponent<Interact>() != null && findChildOfChild.GetComponent<Interact>().enabled)
                            {
                                if (ignoreDistance || currentDistance < findChildOfChild.GetComponent<Interact>().activeDistance)
                                {
                                    return findChildOfChild.GetComponent<Interact>();
                                }
                            }
                        }
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// Uses the caster's rotation rather than aiming at the target, so the ray follows the
        /// original forward cast and is only as long as the distance to `to`'s pivot. Blocking
        /// follows the same tag-then-layer rules as the proximity checks.
        /// </summary>
        private bool ObjectHasLineOfSightWithInteractionObject(Transform raycastFrom, Transform to, Vector3 customOffset = default(Vector3))
        {
            if (raycastFrom != null && to != null)
            {
                rcHelper.position = raycastFrom.position + customOffset;
                // Copying the rotation makes the helper's forward equal to raycastFrom.forward.
                rcHelper.rotation = raycastFrom.rotation;


                // Reuses the shared `hits` field. No caller is iterating it here, since
                // RaycastFromObject loops over `rfoHits`.
                hits = Physics.RaycastAll(raycastFrom.position + customOffset, rcHelper.TransformDirection(Vector3.forward), Vector3.Distance(raycastFrom.position + customOffset, to.position));

                for (int i = 0; i < hits.Length; i++)
                {
                    if (blockTags.Length > 0)
                    {
                        for (int y = 0; y < blockTags.Length; y++)
                        {
                            if (hits[i].transform.tag == blockTags[y])
                            {
                                if (debugCollisions)
                                {
                                    Debug.Log("INTERACTION: Blocked By Tag ( " + blockTags[y] + " ) On: " + hits[i].transform.gameObject.name);
                                }
                                return false;
                            }
                        }
                    }

                    if (((1 << hits[i].transform.gameObject.layer) & blockLayers) != 0)
                    {
                        if (debugCollisions)
                        {
                            Debug.Log("INTERACTION: Blocked By Layer On: " + hits[i].transform.gameObject.name);
                        }
                        return false;
                    }

                }
                return true;
            }
            return false;
        }
        private RaycastHit2D hit2D;
        private Ray mouseRay;

        #region MOUSE RAYCAST
        /// <summary>
        /// Casts through the cursor with no length limit and ranks candidates by hit distance from
        /// the camera. activeDistance is ignored in this mode.
        /// </summary>
        private void RaycastFromMouse3D()
        {
            if (mainCamera != null)
            {
                mouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                hits = Physics.RaycastAll(mouseRay);

                for (int i = 0; i < hits.Length; i++)
                {
                    hit = hits[i];

                    // With ignoreDistance true, any enabled Interact under the hit object
                    // qualifies however far the camera is.
                    findInteraction = FindInteractionFromTransform(hit.transform, hit.distance, true);

                    if (findInteraction != null && findInteraction.transform.parent != null)
                    {
                        // Here the distance is the ray's hit distance, unlike RaycastFromObject,
                        // which measures to the Interact's parent.
                        distance = hit.distance;

                        if (distance < closest)
                        {
                            // Blockers are taken from the same hit list, so no second cast is
                            // needed.
                            if (RayHasLineOfSightWithInteraction3D(hits, hit, mouseRay))
                            {
                                if (current != null && current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(true);
                                }
                                closest = distance;
                                current = findInteraction;
                                currentParent = findInteraction.transform.parent;

                                if (current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 2D mouse picking through GetRayIntersectionAll. Candidates are ranked by the hit
        /// distance along the camera ray, and blocking is decided by sorting order instead of
        /// depth.
        /// </summary>
        private void RaycastFromMouse2D()
        {
            if (mainCamera != null)
            {
                mouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                // Returns every 2D collider the camera ray passes through, which suits picking
                // sprites from a perspective or orthographic camera.
                hits2D = Physics2D.GetRayIntersectionAll(mouseRay);

                for (int i = 0; i < hits2D.Length; i++)
                {
                    hit2D = hits2D[i];

                    findInteraction = FindInteractionFromTransform(hit2D.transform, hit2D.distance, true);

                    if (findInteraction != null && findInteraction.transform.parent != null)
                    {
                        distance = hit2D.distance;

                        if (distance < closest)
                        {
                            if (RayHasLineOfSightWithInteraction2D(hits2D, hit2D, mouseRay))
                            {
                                if (current != null && current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(true);
                                }
                                closest = distance;
                                current = findInteraction;
                                currentParent = findInteraction.transform.parent;

                                if (current.hideGameIcon != null)
                                {
                                    current.hideGameIcon.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A hit blocks only if it is a different object lying nearer along the ray than mainHit
        /// and matches a blocking tag or layer. Hits behind mainHit are ignored.
        /// </summary>
        private bool RayHasLineOfSightWithInteraction3D(RaycastHit[] hitList, RaycastHit mainHit, Ray ray)
        {
            if (hitList != null)
            {
                if (hitList != null && hitList.Length > 0)
                {
                    for (int i = 0; i < hitList.Length; i++)
                    {
                        // Hits on the same transform as mainHit are skipped, so an object never
                        // blocks itself.
                        if (hitList[i].transform != mainHit.transform && hitList[i].distance < mainHit.distance)
                        {
                            if (blockTags.Length > 0)
                            {
                                for (int y = 0; y < blockTags.Length; y++)
                                {
                                    if (hitList[i].transform.tag == blockTags[y])
                                    {
                                        if (debugCollisions)
                                        {
                                            Debug.Log("INTERACTION: Blocked By Tag ( " + blockTags[y] + " ) On: " + hitList[i].transform.gameObject.name);
                                        }
                                        return false;
                                    }
                                }
                            }

                            if (((1 << hitList[i].transform.gameObject.layer) & blockLayers) != 0)
                            {
                                if (debugCollisions)
                                {
                                    Debug.Log("INTERACTION: Blocked By Layer On: " + hitList[i].transform.gameObject.name);
                                }
                                return false;
                            }
                        }

                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A different hit blocks when its Renderer's sortingOrder is higher than mainHit's and it
        /// matches a blocking tag or layer. Objects drawn on top can hide what is under the cursor,
        /// whatever their depth.
        /// </summary>
        private bool RayHasLineOfSightWithInteraction2D(RaycastHit2D[] hitList, RaycastHit2D mainHit, Ray ray)
        {
            if (hitList != null)
            {
                // RaycastHit2D converts to true when it hit a collider, so an empty hit returns
                // false.
                if (mainHit && hitList != null)
                {
                    // A mainHit without a Renderer counts as order 0. For example, a blocking
                    // sprite at order 2 then blocks it, while one at order 0 does not.
                    int originalHitSortingOrder = 0;

                    if (mainHit.transform.GetComponent<Renderer>() != null)
                    {
                        originalHitSortingOrder = mainHit.transform.GetComponent<Renderer>().sortingOrder;
                    }

                    // A single hit cannot be blocked, so the method returns true straight away.
                    if (hitList.Length > 1)
                    {
                        for (int i = 0; i < hitList.Length; i++)
                        {
                            if (hitList[i].transform.GetComponent<Renderer>() != null)
                            {
                                Debug.Log(hitList[i].transform.gameObject.name + ": " + hitList[i].transform.GetComponent<Renderer>().sortingOrder);
                            }
                            // Hits without a Renderer are never treated as blockers in 2D, even on
                            // a blocking layer.
                            if (hitList[i].transform != mainHit.transform && hitList[i].transform.GetComponent<Renderer>() != null && hitList[i].transform.GetComponent<Renderer>().sortingOrder > originalHitSortingOrder)
                            {
                                if (blockTags.Length > 0)
                                {
                                    for (int y = 0; y < blockTags.Length; y++)
                                    {
                                        if (hitList[i].transform.tag == blockTags[y])
                                        {
                                            if (debugCollisions)
                                            {
                                                Debug.Log("INTERACTION: Blocked By Tag ( " + blockTags[y] + " ) On: " + hitList[i].transform.gameObject.name);
                                            }
                                            return false;
                                        }
                                    }
                                }

                                if (((1 << hitList[i].transform.gameObject.layer) & blockLayers) != 0)
                                {
                                    if (debugCollisions)
                                    {
                                        Debug.Log("INTERACTION: Blocked By Layer On: " + hitList[i].transform.gameObject.name);
                                    }
                                    return false;
                                }
                            }

                        }
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion

        #endregion
    }
}
