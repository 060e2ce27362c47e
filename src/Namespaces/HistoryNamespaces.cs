// Namespaces that files of the purchase history import although the app's source uses
// none of their types; they are declared so those imports resolve.
namespace Library.SelveTor.Portable.Helper { }
namespace Library.SelveTor.Portable.Models.WebService.Prices { }
namespace SelveTor.Shared { }
