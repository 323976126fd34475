/*
 * Text entry button node that shows a localised placeholder until the user supplies text.
 * OnInitialise resolves the placeholder through the localisation converter and displays it.
 * OnChanged writes either the placeholder or the given text into displayText, then raises its
 * three change events in turn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace DallaVo.Ui
{
   // A node for text entry buttons
   public class UiDataStorageNodeTextEntryButton : UiDataStorageNodeInteractable
   {
      public UiDataStorageNodeLocalisationValue unsetText = null;
      public UiDataStorageNodeRawText displayText = null;

      public event System.Action changedAction;
      public event System.Action<UiDataStorageNodeTextEntryButton> changedActionShared;
      public event System.Action<string> changedActionWithValue;

      public override void OnInitialise( )
      {
         base.OnInitialise( );

         this.unsetText.Initialise( this.LocalisationConverter );

         this.displayText.text.Value = this.unsetText.AssignedText;
      }

      public virtual void OnPressed( PointerEventData data )
      {
      }

      public override void RemapReferences( ReferenceMap referenceMap )
      {
         base.RemapReferences( referenceMap );

         this.unsetText = referenceMap.Remap<UiDataStorageNodeLocalisationValue>( this.unsetText );
         this.displayText = referenceMap.Remap<UiDataStorageNodeRawText>( this.displayText );
      }

      // Called when the user has changed the text
      public virtual void OnChanged( string text )
      {
         // Null or empty input falls back to the placeholder, so clearing the field shows
         // unsetText again.
         if ( string.IsNullOrEmpty( text ) )
         {
            this.displayText.text.Value = this.unsetText.AssignedText;
         }
         else
         {
            this.displayText.text.Value = text;
         }

         if ( this.changedAction != null )
         {
            this.changedAction( );
         }

         if ( this.changedActionShared != null )
         {
            this.changedActionShared( this );
         }

         if ( this.changedActionWithValue != null )
         {
            // Listeners get the raw text, so an empty string is passed on even though the
            // placeholder is what is displayed.
            this.changedActionWithValue( text );
         }
      }
   }
}
