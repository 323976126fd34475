/*
 * Holds only a string value identifying an onboarding element.
 */
namespace DallaVo.Ui
{
	public class UiDataStorageNodeOnboarding : UiDataStorageNode
	{
		public StringValue onboardingElementId;
	}
}
