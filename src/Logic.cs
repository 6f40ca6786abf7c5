/*
 * Evaluates and copies data-driven conditions. An Event is a comment plus an array of Conditions,
 * and Evaluate passes only when every condition passes, stopping at the first failure.
 * PlayerPrefs-typed conditions go to ProcessPlayerPrefsLogicEvent, which reads the stored key and
 * compares it with the condition's text. LocalInt conditions go to ProcessLocalVariableEvent,
 * which compares one entry of a caller-supplied int array. The Clone overloads build independent
 * copies so that edits to a copy leave the source untouched. Diagnostic messages are written only
 * when InteractionKit.com exists and has debugLogic set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelleNex.InteractionKit
{
	public class Logic
	{
		#region Events
		/// <summary>
		/// Returns null for a null event. Otherwise it copies the comment and clones each
		/// condition, replacing null entries with a default Condition and logging a warning, so the
		/// copy never holds null conditions.
		/// </summary>
		public static Event Clone(Event o)
		{
			if(o != null)
			{
				Event newEvent = new Event();
				newEvent.comment = o.comment;
				
				newEvent.conditions = new Condition[o.conditions.Length];
				if(newEvent.conditions.Length > 0)
				{
					for(int i = 0; i < newEvent.conditions.Length; ++i)
					{
						if(o.conditions[i] != null)
						{
							newEvent.conditions[i] = Clone(o.conditions[i]);
						}
						else
						{
							Debug.LogWarning("INTERACTION KIT (Logic): Couldn't Clone Condition, creating new one instead ...");
							newEvent.conditions[i] = new Condition();
						}
					}
				}

				return newEvent;
			}
			return null;
		}

		/// <summary>
		/// Same rules one level up: null in gives null out, an empty array gives an empty array,
		/// and null events become default Events.
		/// </summary>
		public static Event[] Clone(Event[] o)
		{
			if(o != null)
			{
				Event[] newEvents = new Event[o.Length];
				if(newEvents.Length > 0)
				{
					for(int i = 0; i < newEvents.Length; ++i)
					{
						if(o[i] != null)
						{
							newEvents[i] = Clone(o[i]);
						}
						else
						{
							Debug.LogWarning("INTERACTION KIT (Logic): Couldn't Clone Event, creating new one instead ...");
							newEvents[i] = new Event();
						}
					}
				}
				return newEvents;
			}
			return null;
		}
		#endregion
		
		#region Conditions
		/// <summary>
		/// PrefString, PrefFloat and PrefInt read the PlayerPrefs key; LocalInt reads the caller's
		/// int array.
		/// </summary>
		public enum LogicType { PrefString, PrefFloat, PrefInt, LocalInt }
		/// <summary>
		/// Each value equals the array index it selects, from One = 0 to Ten = 9.
		/// </summary>
		public enum VariableSelection : int { One = 0, Two = 1, Three = 2, Four = 3, Five = 4, Six = 5, Seven = 6, Eight = 7, Nine = 8, Ten = 9 };
		public enum LogicOperator : int { Equals = 0, IsNot = 1, GreaterThan = 2, LessThan = 3 };
		/// <summary>
		/// Exists and DoesNotExist test only whether the key is present; the other four compare its
		/// value.
		/// </summary>
		public enum PlayerPrefLogicOperator : int { Exists = 0, DoesNotExist = 1, Equals = 2, IsNot = 3, GreaterThan = 4, LessThan = 5 };
		
		[Serializable]
		public class Event
		{
			public string comment = "Add a comment here";
			/// <summary>
			/// Starts empty rather than null, and Evaluate treats an empty list as passing.
			/// </summary>
			public Condition[] conditions = new Condition[0];
		}
		
		
		[Serializable]
		public class Condition
		{
			public LogicType logicType = LogicType.LocalInt;
			public VariableSelection variableSelection;
			public int variableIntCompare;
			/// <summary>
			/// Copied by Clone but not read by the evaluation code here.
			/// </summary>
			public int token;
			public LogicOperator theOperator;
			public PlayerPrefLogicOperator ppOperator;
			/// <summary>
			/// Text compared with the stored PlayerPrefs value, parsed as a float where possible.
			/// </summary>
			public string compare = string.Empty;
			public string ppKey = "ENTER_KEY";
		}
		#endregion

		/// <summary>
		/// A field-by-field copy. The string fields are shared, which is harmless because strings
		/// are immutable.
		/// </summary>
		public static Condition Clone(Condition o)
		{
			if(o != null)
			{
				return new Condition()
				{
					logicType = o.logicType,
					variableSelection = o.variableSelection,
					variableIntCompare = o.variableIntCompare,
					token = o.token,
					theOperator = o.theOperator,
					compare = o.compare,
					ppKey = o.ppKey,
					ppOperator = o.ppOperator
				};
			}
			return null;
		}
		#region

		[Serializable]
		public class floatRef
		{
			public float value;
		}

		/// <summary>
		/// Any exception from float.Parse, whether from null, empty or non-numeric text or from a
		/// null destination, makes it return false, leaving destination unchanged.
		/// </summary>
		public static bool ParseTokenAsFloat(string stringToParse, floatRef destination)
		{
			try
			{
				destination.value = float.Parse(stringToParse);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Logical AND over the conditions. A null event fails; a null or empty conditions array
		/// passes; a null condition fails. For LocalInt conditions a null localIntVariables fails.
		/// </summary>
		public static bool Evaluate(Event theEvent, int[] localIntVariables = null)
		{
			bool success = true;

			if (theEvent != null)
			{
				if (theEvent.conditions != null)
				{
					if (theEvent.conditions.Length > 0)
					{
						// Stops at the first failing condition, so later conditions, including
						// their PlayerPrefs reads, are not evaluated.
						foreach (Condition theCondition in theEvent.conditions)
						{
							if (theCondition != null)
							{
								// handle PlayerPrefs events
								if (theCondition.logicType == LogicType.PrefString || theCondition.logicType == LogicType.PrefFloat || theCondition.logicType == LogicType.PrefInt)
								{
									if (ProcessPlayerPrefsLogicEvent(theCondition) == false)
									{
										success = false;
										break;
									}
								}
								
								// handle inside variable stuff
								if (theCondition.logicType == LogicType.LocalInt)
								{
									if (ProcessLocalVariableEvent(theCondition, theEvent, localIntVariables) == false)
									{
										success = false;
										break;
									}
								}						
								
							}
							else
							{
								success = false;
								break;
							}
						}
					}
					else
					{	
						success = true;
					}
				}
				else
				{
					// events is empty
					success = true;
				}
			}
			else
			{
				// theEvent is null
				success = false;
			}
			
			return success;
		}

		#endregion

		#region
		public static bool ProcessPlayerPrefsLogicEvent(Condition condition)
		{
			// Rejects a blank key, and a missing key for every operator except DoesNotExist,
			// before any value is read.
			if(condition.ppKey == string.Empty || (condition.ppOperator != PlayerPrefLogicOperator.DoesNotExist && !PlayerPrefs.HasKey(condition.ppKey)))
			{
				if(InteractionKit.com != null && InteractionKit.com.debugLogic)
				{
					Debug.Log("InteractionKit (Logic) - PlayerPrefs Key (\"" + condition.ppKey + "\") Does not exist or is blank - logic returned false.");
				}
				return false;
			}
			
			// Ordering comparisons are refused for string-typed prefs even when the text looks
			// numeric.
			if( condition.logicType == LogicType.PrefString &&
			    ( condition.ppOperator == PlayerPrefLogicOperator.GreaterThan ||
			  	  condition.ppOperator == PlayerPrefLogicOperator.LessThan ))
			{
				if(InteractionKit.com != null && InteractionKit.com.debugLogic)
				{
					Debug.Log("InteractionKit (Logic) - PlayerPrefs strings are not compatible with greater than / less than operators - logic returned false.");
				}
				return false;
			}
			
			// DoesNotExist passes only when the key is absent. If the key exists, no later
			// operator branch matches, so the result stays false.
			if(condition.ppKey != string.Empty && condition.ppOperator == PlayerPrefLogicOperator.DoesNotExist)
			{
				if(PlayerPrefs.HasKey(condition.ppKey) == false)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - PlayerPrefs Key (\"" + condition.ppKey + "\") Does not exist - logic returned true.");
					}
					return true;
				}
			}
			
			// A missing key was already rejected above, so Exists returns true here whenever it is
			// reached.
			if(condition.ppKey != string.Empty && condition.ppOperator == PlayerPrefLogicOperator.Exists)
			{
				if(PlayerPrefs.HasKey(condition.ppKey))
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - PlayerPrefs Key (\"" + condition.ppKey + "\") Exists - logic returned true.");
					}
					return true;
				}
			}
			
			string ppString = string.Empty;
			// Float and int prefs are turned into text so that every type goes through the same
			// parse-and-compare path.
			if( condition.logicType == LogicType.PrefString)
			{
				ppString = PlayerPrefs.GetString(condition.ppKey);
			}
			else if( condition.logicType == LogicType.PrefFloat)
			{
				ppString = PlayerPrefs.GetFloat(condition.ppKey).ToString();
			}
			else if( condition.logicType == LogicType.PrefInt)
			{
				ppString = PlayerPrefs.GetInt(condition.ppKey).ToString();
			}

			floatRef floatParsed = new floatRef();
			floatRef floatCompare = new floatRef();
			bool parsingError = false;
			bool success = false;
			
			// If both sides parse, they are compared as floats, so a stored int 5 equals the text
			// "5.0". If either side fails to parse, the raw strings are compared instead: "abc"
			// equals "abc", while "5" against "five" fails.
			if(condition.ppOperator == PlayerPrefLogicOperator.Equals)
			{
				if(ParseTokenAsFloat(ppString, floatParsed))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + ppString);
					}
					parsingError = true;
				}
				
				if(ParseTokenAsFloat(condition.compare, floatCompare))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + condition.compare);
					}
					parsingError = true;
				}
				
				if(!parsingError && floatParsed.value == floatCompare.value)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + floatParsed.value + " == " + floatCompare.value);
					}
					success = true;
				}
				else if(parsingError && ppString == condition.compare)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + ppString + " == " + condition.compare);
					}
					success = true;
				}
			}
			
			else if(condition.ppOperator == PlayerPrefLogicOperator.IsNot)
			{
				if(ParseTokenAsFloat(ppString, floatParsed))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + ppString);
					}
					parsingError = true;
				}
				
				if(ParseTokenAsFloat(condition.compare, floatCompare))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + condition.compare);
					}
					parsingError = true;
				}
				
				if(!parsingError && floatParsed.value != floatCompare.value)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + floatParsed.value + " != " + floatCompare.value);
					}
					success = true;
				}
				else if(parsingError && ppString != condition.compare)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + ppString + " != " + condition.compare);
					}
					success = true;
				}
			}
			
			else if(condition.ppOperator == PlayerPrefLogicOperator.GreaterThan)
			{
				if(ParseTokenAsFloat(ppString, floatParsed))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + ppString);
					}
					parsingError = true;
				}
				
				if(ParseTokenAsFloat(condition.compare, floatCompare))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + condition.compare);
					}
					parsingError = true;
				}
				
				if(!parsingError && floatParsed.value > floatCompare.value)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + floatParsed.value + " > " + floatCompare.value);
					}
					success = true;
				}
			}
							
			else if(condition.ppOperator == PlayerPrefLogicOperator.LessThan)
			{
				if(ParseTokenAsFloat(ppString, floatParsed))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + ppString);
					}
					parsingError = true;
				}
				
				if(ParseTokenAsFloat(condition.compare, floatCompare))
				{
				}
				else
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log(@"InteractionKit (Logic) - Unable to parse '{0}'." + condition.compare);
					}
					parsingError = true;
				}
				
				if(!parsingError && floatParsed.value < floatCompare.value)
				{
					if(InteractionKit.com != null && InteractionKit.com.debugLogic)
					{
						Debug.Log("InteractionKit (Logic) - LOGIC MATCH: " + floatParsed.value + " < " + floatCompare.value);
					}
					success = true;
				}
			}
			
			// False whenever no operator branch set success.
			return success;
		}
		#endregion

		#region
		/// <summary>
		/// The selected entry must exist: VariableSelection.Ten reads index 9, so the array needs
		/// at least ten entries for that choice. A null array fails at once.
		/// </summary>
		public static bool ProcessLocalVariableEvent(Condition condition, Event theEvent, int[] localIntVariables)
		{
			if (condition.logicType == LogicType.LocalInt)
			{
				if (localIntVariables == null)
				{
					// no variables specified ..
					return false;
				} else
				{
					// Stays 0 if variableSelection holds a value outside the named members.
					int currentIntVariable = 0;
					
					if (condition.variableSelection == VariableSelection.One)
					{
						currentIntVariable = localIntVariables[0];
					} else if (condition.variableSelection == VariableSelection.Two)
					{
						currentIntVariable = localIntVariables[1];
					} else if (condition.variableSelection == VariableSelection.Three)
					{
						currentIntVariable = localIntVariables[2];
					} else if (condition.variableSelection == VariableSelection.Four)
					{
						currentIntVariable = localIntVariables[3];
					} else if (condition.variableSelection == VariableSelection.Five)
					{
						currentIntVariable = localIntVariables[4];
					} else if (condition.variableSelection == VariableSelection.Six)
					{
						currentIntVariable = localIntVariables[5];
					} else if (condition.variableSelection == VariableSelection.Seven)
					{
						currentIntVariable = localIntVariables[6];
					} else if (condition.variableSelection == VariableSelection.Eight)
					{
						currentIntVariable = localIntVariables[7];
					} else if (condition.variableSelection == VariableSelection.Nine)
					{
						currentIntVariable = localIntVariables[8];
					} else if (condition.variableSelection == VariableSelection.Ten)
					{
						currentIntVariable = localIntVariables[9];
					}
					
					// Only the branch for the condition's operator can match. Example: with
					// variable 3 and a compare value of 5, LessThan returns true, while Equals and
					// GreaterThan fall through to false.
					if (condition.theOperator == LogicOperator.Equals && currentIntVariable == condition.variableIntCompare)
					{
						return true;
					}
					else if (condition.theOperator == LogicOperator.IsNot && currentIntVariable != condition.variableIntCompare)
					{
						return true;
					}
					else if (condition.theOperator == LogicOperator.GreaterThan && currentIntVariable > condition.variableIntCompare)
					{
						return true;
					}
					else if (condition.theOperator == LogicOperator.LessThan && currentIntVariable < condition.variableIntCompare)
					{
						return true;
					}								
				}				
			}
			return false;
		}
			
		#endregion
}
}
