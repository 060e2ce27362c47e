// Namespaces that files of the web journeys import although the app's source uses none
// of their types; they are declared so those imports resolve.
namespace Library.SelveTor.Portable.Models.LookUps { }
namespace Library.SelveTor.Portable.Tools { }
namespace SelveTor.Droid.Dialogs.DeliveryFeedback { }
namespace SelveTor.Droid.InnerShadow { }
namespace SelveTor.Droid.Resources { }
