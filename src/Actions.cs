/*
 * Holds a serializable set of scene effects and plays them against a GameObject. The data is a
 * group of arrays of small action records. Run walks them in a fixed order: spawn prefabs,
 * activate, deactivate, send messages, invoke the UnityEvent, log strings, destroy objects, then
 * edit PlayerPrefs. Each static step helper does nothing when its array is null or empty, so any
 * list may be left empty. Clone builds a new Actions whose record arrays are fresh copies, while
 * the GameObject arrays, the string arrays and the UnityEvent stay shared with the source.
 */
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;

namespace WelleNex.InteractionKit
{
	/// <summary>
	/// Instances are plain serialized data and all behaviour lives in the static methods. Those
	/// methods take the arrays as arguments, so each step can also be called on its own.
	/// </summary>
	[System.Serializable]public class Actions
	{
		/// <summary>
		/// Chooses the branch taken in DoPlayerPrefsActions; the set, add and subtract cases each
		/// read only the argument field that matches their type.
		/// </summary>
		public enum PlayerPrefsActionType{SetString,SetFloat,SetInt,AddToFloat,AddToInt,SubtractFromFloat,SubtractFromInt,DeleteKey,DeleteAllKeys};
		/// <summary>
		/// Selects which one of SendMessageAction's argument fields is passed along; None sends the
		/// call with no argument.
		/// </summary>
		public enum SendMessageArgument{None,SendString,SendInt,SendFloat,SendBoolean,SendGameObject,SendTransform};
		
		/// <summary>
		/// Spawn spec. Placement is decided in this order, each later match overriding the earlier:
		/// the running GameObject, then createLocation, then an object found by
		/// findGameObjectLocation.
		/// </summary>
		[System.Serializable]public class ObjectCreationAction
		{
			public GameObject createObject;
			public Transform createLocation;
			public string findGameObjectLocation = string.Empty;
		}
		/// <summary>
		/// When findDestination names an object found in the scene, SendMessages overwrites
		/// destination with it, and the found object stays stored in this record for later runs.
		/// </summary>
		[System.Serializable]public class SendMessageAction
		{
			public GameObject destination;
			public string findDestination = string.Empty;
			public string functionName = "NameOfFunction";
			public SendMessageArgument argType;
			public string stringArg = string.Empty;
			public int intArg;
			public float floatArg;
			public bool booleanArg;
			public GameObject goArg;
			public Transform transformArg;
		}
		/// <summary>
		/// One PlayerPrefs edit; key names the stored entry, and only the argument field matching
		/// action is used.
		/// </summary>
		[System.Serializable]public class PlayerPrefsActions
		{
			public PlayerPrefsActionType action;
			public string key = "ENTER_KEY";
			public string stringArg = string.Empty;
			public float floatArg;
			public int intArg;
		}

		/// <summary>
		/// Defaults to empty arrays rather than null, so Run can be called on a freshly created
		/// instance.
		/// </summary>
		public ObjectCreationAction[] createObjects = new ObjectCreationAction[0];
		public GameObject[] activateTheseObjects = new GameObject[0];
		public string[] activateTheseObjectsByName = new string[0];
		public GameObject[] deactivateTheseObjects = new GameObject[0];
		public string[] deactivateTheseObjectsByName = new string[0];
		public GameObject[] destroyTheseObjects = new GameObject[0];
		public string[] destroyTheseObjectsByName = new string[0];
		public SendMessageAction[] sendMessages = new SendMessageAction[0];
		public UnityEvent unityEventActions = new UnityEvent();
		public string[] showMessageInConsole = new string[0];
		public PlayerPrefsActions[] playerPrefs = new PlayerPrefsActions[0];


		/// <summary>
		/// Returns null for null input. The record arrays are copied element by element through the
		/// overloads below, so editing a clone's spawn, message or PlayerPrefs entries leaves the
		/// source alone. The other arrays and unityEventActions are assigned by reference, so
		/// changes to their contents show in both instances.
		/// </summary>
		public static Actions Clone(Actions a)
		{
			if(a != null){
				return new Actions {
					createObjects = Actions.Clone(a.createObjects),
					sendMessages = Actions.Clone(a.sendMessages),
					unityEventActions = a.unityEventActions,
					activateTheseObjects = a.activateTheseObjects,
					activateTheseObjectsByName = a.activateTheseObjectsByName,
					deactivateTheseObjects = a.deactivateTheseObjects,
					deactivateTheseObjectsByName = a.deactivateTheseObjectsByName,
					showMessageInConsole = a.showMessageInConsole,
					destroyTheseObjectsByName = a.destroyTheseObjectsByName,
					destroyTheseObjects = a.destroyTheseObjects,
					playerPrefs = Actions.Clone(a.playerPrefs)
				};
			}else{
				return null;
			}
		}
		/// <summary>
		/// Copies each record field by field into a new record; the referenced prefab and Transform
		/// are the same objects, not duplicates. Every element of old is dereferenced, so each must
		/// be non-null.
		/// </summary>
		public static ObjectCreationAction[] Clone(ObjectCreationAction[] old)
		{
			if(old != null){
				ObjectCreationAction[] copy = new ObjectCreationAction[old.Length];
				for(int i=0;i<copy.Length;i++){
					copy[i] = new ObjectCreationAction();
					copy[i].createObject = old[i].createObject;
					copy[i].createLocation = old[i].createLocation;
					copy[i].findGameObjectLocation = old[i].findGameObjectLocation;
				}
				return copy;
			}else{
				return null;
			}
		}
		/// <summary>
		/// Same per-record copy as above, and it includes the stored destination, so a clone starts
		/// with whatever object an earlier SendMessages run put there.
		/// </summary>
		public static SendMessageAction[] Clone(SendMessageAction[] old)
		{
			if(old != null){
				SendMessageAction[] copy = new SendMessageAction[old.Length];
				for(int i=0;i<copy.Length;i++){
					copy[i] = new SendMessageAction();
					copy[i].destination = old[i].destination;
					copy[i].findDestination = old[i].findDestination;
					copy[i].functionName = old[i].functionName;
					copy[i].argType = old[i].argType;
					copy[i].stringArg = old[i].stringArg;
					copy[i].intArg = old[i].intArg;
					copy[i].floatArg = old[i].floatArg;
					copy[i].booleanArg = old[i].booleanArg;
					copy[i].goArg = old[i].goArg;
					copy[i].transformArg = old[i].transformArg;
				}
				return copy;
			}else{
				return null;
			}
		}
		/// <summary>
		/// Same per-record copy, here for PlayerPrefs edits.
		/// </summary>
		public static PlayerPrefsActions[] Clone(PlayerPrefsActions[] old)
		{
			if(old != null){
				PlayerPrefsActions[] copy = new PlayerPrefsActions[old.Length];
				for(int i=0;i<copy.Length;i++){
					copy[i] = new PlayerPrefsActions();
					copy[i].action = old[i].action;
					copy[i].key = old[i].key;
					copy[i].stringArg = old[i].stringArg;
					copy[i].floatArg = old[i].floatArg;
					copy[i].intArg = old[i].intArg;
				}
				return copy;
			}else{
				return null;
			}
		}
		/// <summary>
		/// If actions or go is null, nothing runs; a note is logged only when InteractionKit.com
		/// exists and its debugActions flag is set. Inside the steps, go is used only by
		/// CreateObjects as the default spawn point.
		/// </summary>
		public static void Run(Actions actions,GameObject go)
		{
			if(actions!=null && go!=null){
				Actions.CreateObjects(actions.createObjects,go);
				Actions.ActivateObjects(actions.activateTheseObjectsByName,actions.activateTheseObjects);
				Actions.DeactivateObjects(actions.deactivateTheseObjectsByName,actions.deactivateTheseObjects);
				// Order matters to listeners: destruction comes after the messages and the
				// UnityEvent, and PlayerPrefs edits come last of all.
				Actions.SendMessages(actions.sendMessages);
				if(actions.unityEventActions != null){
					actions.unityEventActions.Invoke();
				}
				Actions.DoConsoleMessages(actions.showMessageInConsole);
				Actions.DestroyObjects(actions.destroyTheseObjectsByName,actions.destroyTheseObjects);
				Actions.DoPlayerPrefsActions(actions.playerPrefs);
			}else if(actions==null){
				if(InteractionKit.com!=null){
					if(InteractionKit.com.debugActions){
						Debug.Log("DIALOGKIT (Actions): Actions sent were not valid and could not be run.");
					}
				}
			}else if(go==null){
				if(InteractionKit.com!=null){
					if(InteractionKit.com.debugActions){
						Debug.Log("DIALOGKIT (Actions): The GameObject parameter sent was not valid so actions could not be run.");
					}
				}
			}
		}
		/// <summary>
		/// Writes into destination only when parsing succeeds and then returns true; any exception
		/// from float.Parse yields false and leaves destination unchanged. float.Parse follows the
		/// current culture, so whether "1.5" or "1,5" parses depends on the locale.
		/// </summary>
		public static bool ParseTokenAsFloat(string stringToParse, floatRef destination)
		{
			try{
				destination.value = float.Parse(stringToParse);
				return true;
			}catch(Exception){
				return false;
			}
		}		
		/// <summary>
		/// Reference box for a float, so ParseTokenAsFloat can hand a value back through an
		/// ordinary parameter.
		/// </summary>
		[System.Serializable]public class floatRef {
			public floatRef(){}
			public float value;
		};
		/// <summary>
		/// Instantiates each non-null prefab at the chosen Transform's position and rotation, with
		/// no parent. Example: if createLocation is set and findGameObjectLocation also names a
		/// scene object, the found object wins because it is checked last.
		/// </summary>
		public static void CreateObjects(ObjectCreationAction[] createObjects,GameObject go)
		{
			if(createObjects != null && createObjects.Length>0){
				for(int i=0;i<createObjects.Length;i++){
					if(createObjects[i].createObject!=null){
						Transform t = go.transform;
						if(createObjects[i].createLocation!=null){
							t = createObjects[i].createLocation;
						}
						if(GameObject.Find(createObjects[i].findGameObjectLocation)!=null){
							t = GameObject.Find(createObjects[i].findGameObjectLocation).transform;
						}
						GameObject.Instantiate(createObjects[i].createObject,t.position,t.rotation);
					}
				}
			}
		}
		/// <summary>
		/// Name lookups run before the direct references. Null names and names that match nothing
		/// are skipped silently.
		/// </summary>
		public static void ActivateObjects(string[] activateTheseObjectsByName,GameObject[] activateTheseObjects)
		{
			if(activateTheseObjectsByName!=null && activateTheseObjectsByName.Length>0){
				foreach(string s in activateTheseObjectsByName){
					if(s!=null){
						GameObject go = GameObject.Find(s);
						if(go!=null){
							go.SetActive(true);
						}
					}
				}
			}
			if(activateTheseObjects!=null && activateTheseObjects.Length>0){
				foreach(GameObject g in activateTheseObjects){
					if(g!=null){
						g.SetActive(true);
					}
				}
			}
		}
		/// <summary>
		/// Mirror of ActivateObjects that calls SetActive(false) instead.
		/// </summary>
		public static void DeactivateObjects(string[] deactivateTheseObjectsByName,GameObject[] deactivateTheseObjects)
		{	
			if(deactivateTheseObjectsByName!=null && deactivateTheseObjectsByName.Length>0){
				foreach(string s in deactivateTheseObjectsByName){
					if(s!=null){
						GameObject go = GameObject.Find(s);
						if(go!=null){
							go.SetActive(false);
						}
					}
				}
			}
			if(deactivateTheseObjects!=null && deactivateTheseObjects.Length>0){
				foreach(GameObject g in deactivateTheseObjects){
					if(g!=null){
						g.SetActive(false);
					}
				}
			}
		}
		/// <summary>
		/// DontRequireReceiver turns a missing method on the destination into a silent no-op
		/// instead of an error. Entries with no destination or an empty functionName are skipped.
		/// Each message is delivered synchronously before the next entry is handled.
		/// </summary>
		public static void SendMessages(SendMessageAction[] sendMessages)
		{
			if(sendMessages!=null && sendMessages.Length>0){
				foreach(SendMessageAction ma in sendMessages){
					// Find is tried only when findDestination is non-empty. If it finds nothing,
					// any destination already stored in the record is used instead.
					if(ma.findDestination!=string.Empty && GameObject.Find(ma.findDestination)!=null){
						ma.destination = GameObject.Find(ma.findDestination);
					}
					if(ma.destination!=null && ma.functionName!=string.Empty){
						if(ma.argType==SendMessageArgument.None){
							ma.destination.SendMessage(ma.functionName,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendString){
							ma.destination.SendMessage(ma.functionName,ma.stringArg,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendInt){
							ma.destination.SendMessage(ma.functionName,ma.intArg,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendFloat){
							ma.destination.SendMessage(ma.functionName,ma.floatArg,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendBoolean){
							ma.destination.SendMessage(ma.functionName,ma.booleanArg,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendGameObject){
							ma.destination.SendMessage(ma.functionName,ma.goArg,SendMessageOptions.DontRequireReceiver);
						}else if(ma.argType==SendMessageArgument.SendTransform){
							ma.destination.SendMessage(ma.functionName,ma.transformArg,SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
		}
		/// <summary>
		/// Logs each non-null, non-empty string in array order.
		/// </summary>
		public static void DoConsoleMessages(string[] sArray)
		{
			if(sArray != null && sArray.Length>0){
				foreach(string s in sArray){
					if(s!=null && s!=string.Empty){
						Debug.Log (s);
					}
				}
			}
		}
		/// <summary>
		/// Destroy is Unity's deferred destroy, so the objects are removed after the current
		/// frame's update rather than at once.
		/// </summary>
		public static void DestroyObjects(string[] destroyTheseObjectsByName,GameObject[] destroyTheseObjects)
		{
			if(destroyTheseObjectsByName!=null && destroyTheseObjectsByName.Length>0){
				foreach(string s in destroyTheseObjectsByName){
					if(GameObject.Find(s)!=null){
						GameObject go = GameObject.Find(s);
						if(go!=null){
							GameObject.Destroy(go);
						}
					}
				}
			}
			if(destroyTheseObjects!=null && destroyTheseObjects.Length>0){
				foreach(GameObject g in destroyTheseObjects){
					if(g!=null){
						GameObject.Destroy(g);
					}
				}
			}
		}
		/// <summary>
		/// Applies each non-null record in array order, so later records see what earlier ones did;
		/// a DeleteAllKeys in the middle wipes keys written by earlier records. The full key is
		/// keyPrefix followed by ppa.key.
		/// </summary>
		public static void DoPlayerPrefsActions(PlayerPrefsActions[] playerPrefs)
		{
			string keyPrefix = string.Empty;
			if(playerPrefs != null && playerPrefs.Length>0){
				// Scratch values reused across iterations by the read-modify-write cases.
				float f = 0.0f;
				int i = 0;
				foreach(PlayerPrefsActions ppa in playerPrefs){
					if(ppa!=null){
						if(ppa.action == PlayerPrefsActionType.DeleteAllKeys){
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log("INTERACTION KIT: PlayerPrefs Action - Deleting All Keys In PlayerPrefs.");
								}
							}
							PlayerPrefs.DeleteAll();
						}else if(ppa.action == PlayerPrefsActionType.DeleteKey){
							// A key that does not exist is only reported through the debug log,
							// and nothing is deleted.
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								if(InteractionKit.com!=null){
									if(InteractionKit.com.debugActions){
										Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Deleting Key In PlayerPrefs ( \"" + keyPrefix+ppa.key + "\").");
									}
								}
								PlayerPrefs.DeleteKey(keyPrefix+ppa.key);
							}else{
								if(InteractionKit.com!=null){
									if(InteractionKit.com.debugActions){
										Debug.Log ("INTERACTION KIT: PlayerPrefs Error - Can't Delete Key because it doesn't exist ( \"" + keyPrefix+ppa.key + "\").");
									}
								}
							}
						}else if(ppa.action == PlayerPrefsActionType.SetString){
							// The existing key is removed first, so the stored value is replaced
							// even if the key held a float or int before.
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Setting String ( \"" + keyPrefix+ppa.key + "\") to " + ppa.stringArg);
								}
							}
							PlayerPrefs.SetString (keyPrefix+ppa.key,ppa.stringArg);
						}else if(ppa.action == PlayerPrefsActionType.SetFloat){
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Setting Float ( \"" + keyPrefix+ppa.key + "\") to " + ppa.floatArg);
								}
							}
							PlayerPrefs.SetFloat (keyPrefix+ppa.key,ppa.floatArg);
						}else if(ppa.action == PlayerPrefsActionType.SetInt){
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Setting Int ( \"" + keyPrefix+ppa.key + "\") to " + ppa.intArg);
								}
							}
							PlayerPrefs.SetInt (keyPrefix+ppa.key,ppa.intArg);
						}else if(ppa.action == PlayerPrefsActionType.AddToFloat){
							// GetFloat returns 0 for a missing key, so adding to an unset key
							// starts from zero. Example: a stored 2.5 with floatArg 1 gives 3.5,
							// and an unset key with floatArg 1 gives 1.
							f = PlayerPrefs.GetFloat(keyPrefix+ppa.key);
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Add To Float ( \"" + keyPrefix+ppa.key + "\") to " + f + " + " + ppa.floatArg + " = " + (f+ppa.floatArg));
								}
							}
							PlayerPrefs.SetFloat (keyPrefix+ppa.key,f+ppa.floatArg);
						}else if(ppa.action == PlayerPrefsActionType.SubtractFromFloat){
							// Example: a stored 5 with floatArg 2 gives 3.
							f = PlayerPrefs.GetFloat(keyPrefix+ppa.key);
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Subtract From Float ( \"" + keyPrefix+ppa.key + "\") to " + f + " - " + ppa.floatArg + " = " + (f-ppa.floatArg));
								}
							}
							PlayerPrefs.SetFloat (keyPrefix+ppa.key,f-ppa.floatArg);
						}else if(ppa.action == PlayerPrefsActionType.AddToInt){
							// GetInt returns 0 when the key is absent. Example: a stored 10 with
							// intArg 3 gives 13.
							i = PlayerPrefs.GetInt(keyPrefix+ppa.key);
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Add To Int ( \"" + keyPrefix+ppa.key + "\") to " + i + " + " + ppa.intArg + " = " + (i+ppa.intArg));
								}
							}
							PlayerPrefs.SetInt (keyPrefix+ppa.key,i+ppa.intArg);
						}else if(ppa.action == PlayerPrefsActionType.SubtractFromInt){
							// Example: a stored 10 with intArg 4 gives 6, and an unset key with
							// intArg 4 gives -4.
							i = PlayerPrefs.GetInt(keyPrefix+ppa.key);
							if(PlayerPrefs.HasKey(keyPrefix+ppa.key)){
								PlayerPrefs.DeleteKey (keyPrefix+ppa.key);
							}
							if(InteractionKit.com!=null){
								if(InteractionKit.com.debugActions){
									Debug.Log ("INTERACTION KIT: PlayerPrefs Action - Subtract From Int ( \"" + keyPrefix+ppa.key + "\") to " + i + " - " + ppa.intArg + " = " + (i-ppa.intArg));
								}
							}
							PlayerPrefs.SetInt (keyPrefix+ppa.key,i-ppa.intArg);
						}
					}
				}
			}
		}
	}
}
