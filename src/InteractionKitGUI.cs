/*
 * Shows a prompt for whatever InteractionKit currently targets, fading it in while
 * InteractionKit.current and currentParent are both set and out otherwise. Each LateUpdate moves a
 * shared alpha toward 1 or 0 at transitionSpeed per second and applies it to CanvasGroup opacity,
 * container scale and an optional Z spin, refreshes the name, type and hotkey texts, then calls
 * HandleUIPlacement for the chosen mode. Start snapshots the canvas scale and both RectTransforms;
 * Static mode restores them and uses a screen-space overlay, while the move modes switch the
 * canvas to world space above the target. lastUiPlacement records the mode of the previous pass,
 * so each mode's one-time setup runs only on a switch. The icon sprite is refreshed from
 * InteractionKit events.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelleNex.InteractionKit
{
	public class InteractionKitGUI : MonoBehaviour
	{
		
		/// <summary>
		/// Assigned in Start, so when several of these components exist, the last one to start is
		/// the one held here.
		/// </summary>
		public static InteractionKitGUI com;

		// Canvas reference
		[Header("uGUI References")]
		public Canvas canvas;
		/// <summary>
		/// Only assigned by Start when the canvas has a CanvasScaler; MoveToInteractionObject
		/// reads its reference resolution every frame, so world-space placement cannot run without
		/// it.
		/// </summary>
		CanvasScaler canvasScaler; // Most code will not be executed if this is not correctly set / present
		/// <summary>
		/// If left empty, Start falls back to Camera.main, and 3D placement retries that lookup
		/// when it is still null.
		/// </summary>
		public Camera mainCamera;
		
		// Icon reference
		public Image uiIcon;
		
		// placement references
		public RectTransform placement;
		/// <summary>
		/// Only assigned when placement carries a CanvasGroup; without one, every opacity write is
		/// skipped and the prompt never fades.
		/// </summary>
		CanvasGroup placementCG;
		
		// uiContainer reference
		public RectTransform uiContainer;
		
		// uiPlacement options
		[Header("UI Placement")]
		public UIPlacement uiPlacement;
		/// <summary>
		/// Start seeds it with uiPlacement, so a prompt that begins in Static mode skips the
		/// restore, because its values are still the captured ones.
		/// </summary>
		UIPlacement lastUiPlacement;
		
		// transition options
		private float alpha = 0f;
		public bool useRotation = false;
		/// <summary>
		/// Set to 360 × alpha when useRotation is on, so alpha 0.25 spins the container 90° about
		/// Z; otherwise it is 0.
		/// </summary>
		private float currentRotationAngle = 0f;
		
		// text references
		[Header("Text Options")]
		public Text nameText;
		CanvasRenderer nameTextCR;
		public Text typeText;
		public Text hotKeyText;
		public HotKeyTextOptions hotKeyOptions;
		/// <summary>
		/// Chooses where the hotkey label comes from: the trigger KeyCode, the Input button name,
		/// or customHotKeyString.
		/// </summary>
		public enum HotKeyTextOptions { KeyCode, GetButton, CustomString }
		
		// icon options
		[Header("Icon Options")]
		public Sprite defaultInteractionIcon;
		/// <summary>
		/// When true, the default icon is shown even if the current interaction supplies
		/// overrideIcon.
		/// </summary>
		public bool ignoreIconOverrides = false;

		public int tab = 0;

		/// <summary>
		/// Handle of the running icon-refresh coroutine, kept so that a new change event can stop
		/// it before starting another.
		/// </summary>
		Coroutine onInteractionChangedCoroutine;

		/// <summary>
		/// Runs once before the first LateUpdate: it fills the backups that Static placement
		/// restores and that dynamic scaling divides by, and sets the static instance.
		/// </summary>
		public void Start()
		{
			com = this;
			
			if (mainCamera == null)
			{
				mainCamera = Camera.main;
			}
			
			if (nameText != null)
			{
				if (nameTextCR == null)
				{
					nameTextCR = nameText.GetComponent<CanvasRenderer>();					
				}
			}

			// connect to the CanvasScaler
			if (canvas != null)
			{
				// Captured before any mode changes the canvas, because both placement paths
				// restore this scale when they are switched to.
				bkpCanvasScale = canvas.transform.localScale;
				
				if (canvas.GetComponent<CanvasScaler>() != null)
				{
					canvasScaler = canvas.GetComponent<CanvasScaler>();
				}
				else
				{
					Debug.LogWarning("INTERACTION KIT GUI: A UI Canvas reference with an attached CanvasScaler component is required!");
				}
			}

			if (placement != null)
			{
				if (placement.GetComponent<CanvasGroup>() != null)
				{
					placementCG = placement.GetComponent<CanvasGroup>();
				}
				// This snapshot is what Static mode restores. Its localScale is also the base of
				// dynamic scaling in 3D mode.
				bkpPlacement.anchoredPosition = placement.anchoredPosition;
				bkpPlacement.rotation = placement.rotation;
				bkpPlacement.anchorMin = placement.anchorMin;
				bkpPlacement.anchorMax = placement.anchorMax;
				bkpPlacement.localScale = placement.localScale;
				bkpPlacement.offsetMin = placement.offsetMin;
				bkpPlacement.offsetMax = placement.offsetMax;
				bkpPlacement.sizeDelta = placement.sizeDelta;
				// The width is recorded only once, so scalingRatio keeps using the Start
				// resolution even if the window is resized later.
				bkpPlacement.screenWidth = Screen.width;
			}
			
			if (uiContainer != null)
			{
				bkpUIContainer.anchoredPosition = uiContainer.anchoredPosition;
				bkpUIContainer.rotation = uiContainer.rotation;
				bkpUIContainer.anchorMin = uiContainer.anchorMin;
				bkpUIContainer.anchorMax = uiContainer.anchorMax;
				bkpUIContainer.localScale = uiContainer.localScale;
				bkpUIContainer.offsetMin = uiContainer.offsetMin;
				bkpUIContainer.offsetMax = uiContainer.offsetMax;
				bkpUIContainer.sizeDelta = uiContainer.sizeDelta;
				bkpUIContainer.screenWidth = Screen.width;
			}

			lastUiPlacement = uiPlacement;
			
		}

		void OnEnable()
		{
			// Subscriptions are paired with the removals in OnDisable, so a disabled prompt gets
			// no InteractionKit callbacks.
			InteractionKit.OnInteractionChanged += OnInteractionChanged;
			InteractionKit.OnInteractionLost += OnInteractionLost;
		}

		void OnDisable()
		{
			InteractionKit.OnInteractionChanged -= OnInteractionChanged;
			InteractionKit.OnInteractionLost -= OnInteractionLost;
		}

		void OnInteractionChanged()
		{
			// Stopping the earlier run first leaves at most one refresh sequence alive when change
			// events arrive in quick succession.
			if (onInteractionChangedCoroutine != null)
			{
				StopCoroutine(onInteractionChangedCoroutine);
			}

			onInteractionChangedCoroutine = StartCoroutine(OnInteractionChangedCoroutine());
		}

		IEnumerator OnInteractionChangedCoroutine()
		{
			// "one calc before the wait"
			UpdateUIIcon();
			// yield return 0 resumes on the next frame, so the second UpdateUIIcon sees any change
			// to InteractionKit.current made after the event fired.
			yield return (0);

			// "one calc after the wait"
			UpdateUIIcon();
		}

		void UpdateUIIcon()
		{
			if(uiIcon)
			{
				// An override icon wins unless overrides are ignored. Otherwise the default is
				// set, and only when it differs, so an unchanged sprite is not reassigned.
				if(!ignoreIconOverrides && InteractionKit.current != null && InteractionKit.current.overrideIcon != null)
				{
					uiIcon.sprite = InteractionKit.current.overrideIcon;
				}
				else if(uiIcon.sprite != defaultInteractionIcon)
				{
					uiIcon.sprite = defaultInteractionIcon;
				}
			}
		}
			
		void OnInteractionLost()
		{
			StopCoroutine(OnInteractionLostCoroutine());
				
			StartCoroutine(OnInteractionLostCoroutine());				
		}

		/// <summary>
		/// Waits until the fade-out has finished before resetting the sprite, so the icon never
		/// swaps while it can still be seen. If a target returns first, alpha rises again and the
		/// loop keeps waiting until it is back at 0.
		/// </summary>
		IEnumerator OnInteractionLostCoroutine()
		{
			while (alpha > 0f)
			{
				yield return (0);
			}
			
			if(uiIcon)
			{
				uiIcon.sprite = defaultInteractionIcon;
			}
		}
		
		[Header("Transition Options")]
		public float transitionSpeed = 3f;
		public bool useOpacity = true;
		public bool useScaling = true;
		
		void LateUpdate()
		{
			// A target counts only when both the interaction and its parent transform are set;
			// otherwise the else branch fades out.
			if (InteractionKit.current != null && InteractionKit.currentParent != null)
			{	
				// Frame-rate independent: at 60 fps, 0.0167 s × 3 adds about 0.05 per frame, so
				// the prompt reaches full alpha in about 20 frames.
				alpha += Time.deltaTime * transitionSpeed;
				if (alpha > 1f)
				{
					alpha = 1f;					
				}
				
				if (nameText)
				{
					nameText.text = InteractionKit.current.nameOfObject;
				}
				
				if (typeText)
				{
					typeText.text = InteractionKit.current.typeOfInteraction;
				}
				
				if (hotKeyText)
				{
					if(hotKeyOptions == HotKeyTextOptions.KeyCode)
					{
						// Rebuilt every frame from InteractionKit.com's settings; with KeyCode.E
						// and the default affixes, this gives "[ E ]".
						hotKeyText.text = hotkeyPrefix + InteractionKit.com.triggerWithKeycode.ToString() + hotkeySuffix;
					}
					else if(hotKeyOptions == HotKeyTextOptions.GetButton)
					{
						hotKeyText.text = hotkeyPrefix + InteractionKit.com.triggerWithInputGetButton + hotkeySuffix;
					}
					else if(hotKeyOptions == HotKeyTextOptions.CustomString)
					{
						hotKeyText.text = hotkeyPrefix + customHotKeyString + hotkeySuffix;
					}
				}
				
				// With opacity fading off, the group stays fully opaque for as long as a target
				// exists.
				if (useOpacity)
				{
					if (placementCG)
					{
						placementCG.alpha = alpha;
					}
				}
				else
				{
					if (placementCG)
					{
						placementCG.alpha = 1f;
					}
				}
				
				if(useScaling)
				{
					if (uiContainer)
					{	
						// The container grows from 0 to full size along with alpha, so scaling and
						// fading finish together.
						uiContainer.transform.localScale = Vector3.one * alpha;
					}
				}
				
				if(useRotation)
				{
					currentRotationAngle = 360f * alpha;
				}
				else
				{
					currentRotationAngle = 0;
				}
				
				// set placement orientation based on Interaction
				HandleUIPlacement();
				
			} else
			{
				// Fades out at the same rate as fading in, clamped at 0.
				alpha -= Time.deltaTime * transitionSpeed;
				if (alpha < 0f)
				{
					alpha = 0f;
				}
				
				if (useOpacity)
				{
					if (placementCG)
					{
						placementCG.alpha = alpha;
					}
				}
				else
				{
					if (placementCG)
					{
						// Without opacity fading, the prompt stays fully visible through the
						// scale-down and disappears only when alpha reaches 0.
						if (alpha > 0f)
						{
							placementCG.alpha = 1f;
						} else
						{
							placementCG.alpha = 0f;
						}
					}
				}
				
				if(useScaling)
				{
					if (uiContainer)
					{
						uiContainer.transform.localScale = Vector3.one * alpha;
					}
				}
				
				if(useRotation)
				{
					currentRotationAngle = 360f * alpha;
				}
				else
				{
					currentRotationAngle = 0f;
				}
				
				// set placement orientation based on Interaction
				HandleUIPlacement();
			}
			
		}

		/// <summary>
		/// Called in both LateUpdate branches, so rotation and scale keep updating during the
		/// fade-out. MoveToInteractionObject repositions only while a target exists, so a fading
		/// prompt stays where it was last placed.
		/// </summary>
		private void HandleUIPlacement()
		{
			// uiPlacement options
			
			if (uiPlacement == UIPlacement.Static)
			{
				StaticMovement(currentRotationAngle);
			}
			else if (uiPlacement == UIPlacement.MoveToInteractionObject3D)
			{
				MoveToInteractionObject(false, currentRotationAngle);
			}
			else if (uiPlacement == UIPlacement.MoveToInteractionObject2D)
			{
				MoveToInteractionObject(true, currentRotationAngle);
			}
		}

		void StaticMovement(float uiRotationZ = 0f)
		{
			// The restore runs once, on a switch into Static, bringing back the Start values and
			// undoing the world-space scale and pose.
			if (lastUiPlacement != UIPlacement.Static)
			{
				lastUiPlacement = UIPlacement.Static;
				
				// restore placement values backup
				if (placement != null)
				{
					placement.anchoredPosition = bkpPlacement.anchoredPosition;
					placement.rotation = bkpPlacement.rotation;
					placement.anchorMin = bkpPlacement.anchorMin;
					placement.anchorMax = bkpPlacement.anchorMax;
					placement.localScale = bkpPlacement.localScale;
					placement.offsetMin = bkpPlacement.offsetMin;
					placement.offsetMax = bkpPlacement.offsetMax;
					placement.sizeDelta = bkpPlacement.sizeDelta;
				}

				// restore uiContainer values backup
				if (uiContainer != null)
				{
					uiContainer.anchoredPosition = bkpUIContainer.anchoredPosition;
					uiContainer.rotation = bkpUIContainer.rotation;
					uiContainer.anchorMin = bkpUIContainer.anchorMin;
					uiContainer.anchorMax = bkpUIContainer.anchorMax;
					uiContainer.localScale = bkpUIContainer.localScale;
					uiContainer.offsetMin = bkpUIContainer.offsetMin;
					uiContainer.offsetMax = bkpUIContainer.offsetMax;
					uiContainer.sizeDelta = bkpUIContainer.sizeDelta;
				}
				canvas.transform.localScale = bkpCanvasScale;
			}
			
			if (canvas)
			{
				// Leaving world space also resets placement's rotation, which would otherwise keep
				// the last camera-facing angle.
				if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
				{
					canvas.renderMode = RenderMode.ScreenSpaceOverlay;
					placement.rotation = Quaternion.identity;
				}
			}
			
			// Comparing before assigning avoids rewriting an unchanged rotation every frame.
			if (uiContainer.localRotation != Quaternion.Euler(new Vector3 (0, 0, uiRotationZ)))
			{
				uiContainer.localRotation = Quaternion.Euler(new Vector3 (0, 0, uiRotationZ));
			}
		}
		
		/// <summary>
		/// Offset in world units added to the target parent's position; the default places the
		/// prompt one unit above it.
		/// </summary>
		public Vector3 moveToInteractionOffset = new Vector3(0f, 1f, 0f);
		/// <summary>
		/// World-space canvases are measured in world units, so this small factor shrinks the UI.
		/// It is multiplied by scalingRatio, and by camera distance when dynamic scaling applies.
		/// </summary>
		public Vector3 moveToInteractionScale = new Vector3(0.00125f, 0.00125f, 0.00125f);
		public bool useDynamicScaling = true;
		private Vector3 relativePos = Vector3.zero;
		private Quaternion rotation = Quaternion.identity;
		private Vector3 v3_0_180_0 = new Vector3(0, 180, 0);
		private Vector2 v2_05_05 = new Vector2(0.5f, 0.5f);
		
		void MoveToInteractionObject(bool use2DMode = false, float uiRotationZ = 0f)
		{
			if (!use2DMode)
			{
				// On switching into either move mode, the canvas scale is first reset to its Start
				// value.
				if (lastUiPlacement != UIPlacement.MoveToInteractionObject3D)
				{
					lastUiPlacement = UIPlacement.MoveToInteractionObject3D;
					canvas.transform.localScale = bkpCanvasScale;
				}
			}
			else
			{
				if (lastUiPlacement != UIPlacement.MoveToInteractionObject2D)
				{
					lastUiPlacement = UIPlacement.MoveToInteractionObject2D;
					canvas.transform.localScale = bkpCanvasScale;
				}					
			}

			if (InteractionKit.current != null && InteractionKit.currentParent != null)
			{
				if (canvas)
				{
					if (canvas.renderMode != RenderMode.WorldSpace)
					{
						canvas.renderMode = RenderMode.WorldSpace;
					}
				}
				
				// set canvas position
				placement.transform.position = InteractionKit.currentParent.position + moveToInteractionOffset;
				
				// UGUI rotation setting
				if (use2DMode)
				{
					// 2D mode uses a fixed 180° yaw instead of tracking the camera.
					placement.transform.localEulerAngles = v3_0_180_0;
				} 
				else
				{
					if (mainCamera == null)
					{
						mainCamera = Camera.main;
					}
				
					// LookRotation along the vector from the placement to the camera points the
					// placement's forward axis at the camera. The container's -180° yaw applied
					// below then turns its content around on top of that.
					relativePos = mainCamera.transform.position - placement.transform.position;
					rotation = Quaternion.LookRotation (relativePos);
					placement.transform.rotation = rotation;
				}
					
				// adjust for rotation
				placement.anchorMin = v2_05_05;
				placement.anchorMax = v2_05_05;

				

			}

			// The same -180° yaw is used in 2D and 3D, with the transition spin on Z.
			if (uiContainer.localRotation != Quaternion.Euler(new Vector3 (0, -180f, uiRotationZ)))
			{
				uiContainer.localRotation = Quaternion.Euler(new Vector3 (0, -180f, uiRotationZ));
			}
			
			
			// last, make sure the uiContainer is centered on the placement point
			if (uiContainer.anchoredPosition != Vector2.zero)
			{
				uiContainer.anchoredPosition = Vector2.zero;
			}
			
			#region Dynamic Scaling
				// Example: a reference width of 1920 with a 960-pixel screen at Start gives a
				// ratio of 2, so UI authored for 1920 keeps its proportions.
				scalingRatio = canvasScaler.referenceResolution.x / bkpPlacement.screenWidth;
				
				// scale uiContainer to dynamically scale up or down
				if (mainCamera != null && use2DMode == false && uiPlacement == UIPlacement.MoveToInteractionObject3D && useDynamicScaling == true)
				{
					dsCamDistance = Vector3.Distance(placement.transform.position, mainCamera.transform.position);
					// Scale grows linearly with distance, keeping the on-screen size roughly
					// constant. Example: backup scale 1 × ratio 2 × 0.00125 × distance 10 = 0.025.
					placement.transform.localScale = new Vector3( bkpPlacement.localScale.x * scalingRatio * moveToInteractionScale.x * dsCamDistance,  
						                                              bkpPlacement.localScale.y * scalingRatio * moveToInteractionScale.y * dsCamDistance, 
						                                              bkpPlacement.localScale.z * scalingRatio * moveToInteractionScale.z * dsCamDistance);
				}
				else
				{
					// Fixed size here, ignoring the backed-up scale: 0.00125 × a ratio of 2 gives
					// 0.0025 on each axis.
					placement.transform.localScale = moveToInteractionScale * scalingRatio;
				} 
			#endregion

		}
			
		/// <summary>
		/// Stays at one until Start captures the canvas's real scale.
		/// </summary>
		private Vector3 bkpCanvasScale = Vector3.one;
		
		[Serializable]
		public class BackupRectTransform
		{
			public float screenWidth;

			public Vector2 anchoredPosition = Vector2.zero;
			public Quaternion rotation = Quaternion.identity;
			public Vector2 anchorMin = Vector2.zero;
			public Vector2 anchorMax = Vector2.zero;
			public Vector3 localScale = Vector3.zero;
			public Vector2 offsetMin = Vector2.zero;
			public Vector2 offsetMax = Vector2.zero;
			public Vector2 sizeDelta = Vector2.zero;	
		}

		BackupRectTransform bkpPlacement = new BackupRectTransform();
		BackupRectTransform bkpUIContainer = new BackupRectTransform();
		
		float dsCamDistance; // the distance from the placement point to the camera
		/// <summary>
		/// Recomputed on every move-mode pass from the CanvasScaler reference width and the
		/// backed-up screen width.
		/// </summary>
		float scalingRatio;
		
		/// <summary>
		/// Static keeps a screen-space overlay at the authored layout. The 3D mode faces the
		/// camera, and the 2D mode uses a fixed yaw; both follow the target.
		/// </summary>
		public enum UIPlacement { Static, MoveToInteractionObject3D, MoveToInteractionObject2D }
		
		/// <summary>
		/// Wrapped around whichever hotkey label is chosen, in every hotkey mode.
		/// </summary>
		public string hotkeyPrefix = "[ ";
		public string hotkeySuffix = " ]";
		
		/// <summary>
		/// Shown between the affixes only when hotKeyOptions is CustomString.
		/// </summary>
		public string customHotKeyString = string.Empty;
	}
		
}
