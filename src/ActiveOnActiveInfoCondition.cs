/*
 * Reports whether an object should be active, based on the flag in
 * InspectableObjectManager.ActiveInfo that the chosen condition selects; ActiveWhenTrue can invert
 * the result.
 */
using UnityEngine;

public class ActiveOnActiveInfoCondition : MonoBehaviour {
   public enum ActiveInfoCondition
      {
      CanAffordNextLevel,
      HasNextLevel
      }

   public ActiveInfoCondition  Condition;

   public bool ActiveWhenTrue = true;

   public bool ShouldBeActive()
      {
      bool conditionValue = GetConditionValue( Condition );

      return ( ActiveWhenTrue ) ? conditionValue : ! conditionValue;
      }


   /// <summary>
   /// Reads the current flag on every call, so the answer follows ActiveInfo as it changes. An
   /// unlisted enum value counts as false, which ActiveWhenTrue = false turns into true.
   /// </summary>
   bool GetConditionValue( ActiveInfoCondition condition )
      {
      switch( condition )
         {
         case ActiveInfoCondition.CanAffordNextLevel:
            {
            return InspectableObjectManager.ActiveInfo.bCanAffordNextItem;
            }
         case ActiveInfoCondition.HasNextLevel:
            {
            return InspectableObjectManager.ActiveInfo.bHasNextLevel;
            }
         default:
            {
            return false;
            }
         }
      }
   }
