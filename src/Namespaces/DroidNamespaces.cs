// Namespaces that first-commit files of the shared screens and dialogs import although the app's source
// uses none of their types; they are declared so those imports resolve.
namespace SelveTor.Extensions { }
namespace Shared.Helper { }
