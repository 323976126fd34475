// Targets of the module-extension aliases that the ui nodes import (DataStorage.DataModuleExtensions is
// nested in DataStorage); the aliases are not used further, so the classes are empty.
namespace DallaVo.DataManagement.Preloader
{
	public static class PreloaderModuleExtensions { }
}

namespace DallaVo.Logic.Wait
{
	public static class WaitModuleExtensions { }
}

namespace DallaVo.Localisation
{
	public static class LocalisationModuleExtensions { }
}

// Four populators import "ExtendedSerialisationBehaviour" as a namespace; the attributes they use come
// from the base class of the same name.
namespace ExtendedSerialisationBehaviour { }
