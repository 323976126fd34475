using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo.Ui
{
   // A node with storage for a generic switch button, in which the user can configure if it updates \ adds \ or removes any of the listeners with any target Action<PointerEventData>. Actions can be removed via ClearPressedActionList().
   public class UiDataStorageNodeSwitch : UiDataStorageNodeInteractable
   {
      // A manually bound state with generic data about the switch.
      public UiDataStorageNode.BooleanValue state = null;

      // The default state of the switch when initialized
      [SerializeField]
      private bool defaultState = false;
      public bool DefaultState
      {
         get
         {
            return this.defaultState;
         }
      }

      // An action event delegate used to trigger whenever the button is pressed.
      public event System.Action toggledAction;

      public event System.Action<UiDataStorageNodeSwitch> toggledActionShared;

      public event System.Action<PointerEventData> toggledActionWithData;

      // Node can remove all action delegates during initialization.
      public void ClearPressedActionList( )
      {
         this.toggledAction = null;
         this.toggledActionShared = null;
         this.toggledActionWithData = null;
      }

      // Node can remove all pressed action delegates during initialization.
      public void ClearAllActions( )
      {
         this.ClearPressedActionList( );
      }

      public override void OnInitialise( )
      {
         base.OnInitialise( );

         this.state.Value = this.DefaultState;
      }

      public virtual void OnPressed( PointerEventData data )
      {
         this.state.Value = !this.state.Value;

         if ( this.toggledAction != null )
         {
            this.toggledAction( );
         }

         if ( this.toggledActionShared != null )
         {
            this.toggledActionShared( this );
         }

         if ( this.toggledActionWithData != null )
         {
            this.toggledActionWithData( data );
         }
      }
   }
}
