/*
 * Makes a GameObject an interactable target whose response is picked from an ordered list of
 * conditional events. Awake tags it "Interact", and Start and OnDestroy ask InteractionKit.com to
 * refresh its object list. Run takes the first InteractLogic whose conditions are empty or pass
 * Logic.Evaluate with the local ints. It plays that event's Actions, edits local ints, name, type
 * and icon, and may load a scene or remove this component. A TimeOut coroutine then makes Run
 * ignore calls until the kit's triggerTimeout has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace WelleNex.InteractionKit
{
	public class Interact : MonoBehaviour
	{
		public Sprite overrideIcon;
		public GameObject hideGameIcon;
		[Header ("Interactable Object")]
		public float activeDistance = 4.0f;
		public string nameOfObject = "Name Of Actor / Item";
		public string typeOfInteraction = "Interact";

		/// <summary>
		/// Set once a scene load is requested, so later events on this component cannot request
		/// another.
		/// </summary>
		private bool loadingScene = false;
		/// <summary>
		/// Non-zero while the retrigger cooldown runs; Run does nothing until TimeOut resets it to
		/// 0.
		/// </summary>
		private float timeOut = 0.0f;

		public bool localIntVariablesOpen = false;
		[Header ("Built-in Local Int Variables")]
		public int[] localIntVariables = new int[10] ;
		[System.Serializable]public class LocalIntVariableSetup{
			public Logic.VariableSelection variableSelection;
			public VariableIntOption variableIntOption;
			public int compare = 0;
			public int compare2 = 1;
			/// <summary>
			/// Maps the selection to its slot and edits that slot in place through a ref; a
			/// selection outside One to Ten changes nothing.
			/// </summary>
			public void DoActions(Interact interact){
				if(variableSelection==Logic.VariableSelection.One){
					ProcessVariable(ref interact.localIntVariables[0]);
				}else if(variableSelection==Logic.VariableSelection.Two){
					ProcessVariable(ref interact.localIntVariables[1]);
				}else if(variableSelection==Logic.VariableSelection.Three){
					ProcessVariable(ref interact.localIntVariables[2]);
				}else if(variableSelection==Logic.VariableSelection.Four){
					ProcessVariable(ref interact.localIntVariables[3]);
				}else if(variableSelection==Logic.VariableSelection.Five){
					ProcessVariable(ref interact.localIntVariables[4]);
				}else if(variableSelection==Logic.VariableSelection.Six){
					ProcessVariable(ref interact.localIntVariables[5]);
				}else if(variableSelection==Logic.VariableSelection.Seven){
					ProcessVariable(ref interact.localIntVariables[6]);
				}else if(variableSelection==Logic.VariableSelection.Eight){
					ProcessVariable(ref interact.localIntVariables[7]);
				}else if(variableSelection==Logic.VariableSelection.Nine){
					ProcessVariable(ref interact.localIntVariables[8]);
				}else if(variableSelection==Logic.VariableSelection.Ten){
					ProcessVariable(ref interact.localIntVariables[9]);
				}
			}
			/// <summary>
			/// Random.Range with ints excludes the upper bound. Example: compare 1 and compare2 7
			/// yield 1 to 6, and the defaults 0 and 1 always yield 0.
			/// </summary>
			private void ProcessVariable(ref int localVariableInt) {
				if(variableIntOption== VariableIntOption.SetLocalInt){
					localVariableInt = compare;
				}else if(variableIntOption== VariableIntOption.AddToLocalInt){
					localVariableInt = localVariableInt + compare;
				}else if(variableIntOption== VariableIntOption.SubtractFromLocalInt){
					localVariableInt = localVariableInt - compare;
				}else if(variableIntOption== VariableIntOption.RandomizeLocalInt){
					localVariableInt = Random.Range(compare,compare2);
				}
			}
		}
		public enum VariableIntOption {SetLocalInt,AddToLocalInt,SubtractFromLocalInt,RandomizeLocalInt}
		
		[Header ("Conditional Events")]
		public InteractLogic[] interactLogic = new InteractLogic[0];
		/// <summary>
		/// One event: its conditions, then the changes applied when it is the one chosen. Empty
		/// strings and null sprites mean the matching value is left unchanged.
		/// </summary>
		[System.Serializable]public class InteractLogic{
			public Interact interact;
			[Header ("Conditional Logic")]
			public Logic.Event logic = new Logic.Event();
			[Header ("General Actions")]
			public Actions actions = new Actions();
			[Header ("Other Actions")]
			public string changeInteractionName = string.Empty;
			public string changeInteractionType = string.Empty;
			public Sprite changeOverrideIcon;
			
			public bool removeOverrideIcon;
			public LocalIntVariableSetup[] localIntVariableSetup = new LocalIntVariableSetup[0];	
			public bool destroyInteraction;
			public bool restartLevel;
			public string loadLevel = string.Empty;
		}
		
		public void OnDrawGizmosSelected()
		{
			Gizmos.DrawIcon(transform.position,"Interact.png");
		}
		public void Awake()
		{
			// The tag is how interactables are found, and BlockInteractionWhileThisExists switches
			// it off and on.
			gameObject.tag = "Interact";
		}
		public void Start()
		{
			if(InteractionKit.com!=null){
				InteractionKit.com.UpdateObjectsNow();
			}
		}
		public void OnDestroy()
		{
			if(InteractionKit.com!=null){
				InteractionKit.com.UpdateObjectsNow();
			}
		}
		
		/// <summary>
		/// Events are checked in array order and only the first match runs, because of the break.
		/// An event with zero conditions always matches, so one placed first hides all later ones.
		/// Entries whose logic or conditions array is null are skipped.
		/// </summary>
		public void Run()
		{
			if(timeOut==0){
				if(interactLogic.Length>0){
					int actionsRun = -1;					
					foreach(InteractLogic il in interactLogic){
						if(il!=null && il.logic!=null && il.logic.conditions!=null){
							if(il.logic.conditions.Length==0 || Logic.Evaluate(il.logic,localIntVariables)){
								actionsRun++;
								if(InteractionKit.com!=null && InteractionKit.com.debugLogic){
									Debug.Log("INTERACT: " + gameObject.name + " - Event " + actionsRun + " activated: \"" + il.logic.comment + "\"");
								}
								Actions.Run(il.actions,gameObject);
								for(int i=0;i<il.localIntVariableSetup.Length;i++){
									il.localIntVariableSetup[i].DoActions(this);
								}
								if(il.changeInteractionName!=string.Empty){
									nameOfObject = il.changeInteractionName;
								}
								if(il.changeInteractionType!=string.Empty){
									typeOfInteraction = il.changeInteractionType;
								}
								if(il.changeOverrideIcon!=null){
									overrideIcon = il.changeOverrideIcon;
									if(InteractionKit.com!=null){
										InteractionKit.com.ForceIconUpdate();
									}
								}
								if(il.removeOverrideIcon){
									overrideIcon = null;
									if(InteractionKit.com!=null){
										InteractionKit.com.ForceIconUpdate();
									}
								}
								// restartLevel takes priority over loadLevel when both are set.
								if(!loadingScene && il.restartLevel){
									loadingScene = true;
									SceneManager.LoadScene(SceneManager.GetActiveScene().name);
								}else if(!loadingScene && il.loadLevel!=string.Empty){
									loadingScene = true;
									SceneManager.LoadScene(il.loadLevel);
								}
								if(il.destroyInteraction){
									// Removes only this component and leaves the GameObject; its
									// OnDestroy then refreshes the kit's list.
									Destroy(this);
								}
								break;
							}
						}
					}
				}
				// The cooldown restarts after every accepted Run, whether or not an event matched.
				StopCoroutine("TimeOut");
				StartCoroutine("TimeOut");
			}
		}
		public IEnumerator TimeOut()
		{
			// Example: a triggerTimeout of 0.5 blocks Run for half a second. InteractionKit.com
			// must exist when this runs.
			timeOut = InteractionKit.com.triggerTimeout;
			yield return new WaitForSeconds(InteractionKit.com.triggerTimeout);
			timeOut = 0;
		}
		/// <summary>
		/// Untags this object and rebuilds InteractionKit.objects, then checks once per frame until
		/// obj is destroyed, since a destroyed UnityEngine.Object compares equal to null. It then
		/// restores the tag and rebuilds the list again.
		/// </summary>
		public IEnumerator BlockInteractionWhileThisExists(GameObject obj)
		{
			this.gameObject.tag = "Untagged";
			InteractionKit.objects = GameObject.FindGameObjectsWithTag("Interact");
			while(obj!=null){
				yield return null;
			}
			this.gameObject.tag = "Interact";
			InteractionKit.objects = GameObject.FindGameObjectsWithTag("Interact");
		}
	}
}
