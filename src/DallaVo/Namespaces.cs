/*
 * Namespaces that files import but from which they use nothing. Declaring them lets those using
 * directives resolve.
 */
namespace DallaVo.AnalyticsManagement { }
namespace DallaVo.Debugging { }
namespace DallaVo.Notification { }
namespace DallaVo.ResourceManagement { }
namespace DallaVo.Setup { }
namespace DallaVo.Networking.Rest { }
namespace DallaVo.Tools.Extensions { }
namespace DallaVo.Runtime { }
namespace DallaVo.Environment { }
namespace DallaVo.Utils { }
namespace DallaVo.Utilities.Encryption { }
