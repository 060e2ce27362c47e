// NotificationsManagerBase imports this namespace; none of the types it held are used by the app's source.
namespace Library.SelveTor.Portable.Models.WebService.Args
{
}
