/*
 * Text node whose content is a localisation value; on initialisation it passes the localisation
 * converter to that value and to every non-null substitution node.
 */
using DallaVo.Localisation;

using Value = DallaVo.Ui.UiDataStorageNode.LocalisationValue;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeText : UiDataStorageNodeTextCommon<Value>
	{
		public override bool Assigned
		{
			get
			{
				return text.Assigned;
			}
		}

		public override string AssignedText
		{
			get
			{
				return text.Value;
			}
		}

	    public override void OnInitialise()
	    {
	        base.OnInitialise();

	        text.Initialise(LocalisationConverter);

	        foreach (var substitution in substitutionList)
	        {
	            if (substitution == null)
	                continue;
	            ((IUiDataStorageTextSubstitution)substitution).Initialise(LocalisationConverter);
	        }
	    }
	}
}
