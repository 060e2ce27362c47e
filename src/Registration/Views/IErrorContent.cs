/*
 * Describes an error by whether it can close, its action name, title and message, plus an
 * asynchronous action.
 */
using System.Threading.Tasks;

namespace SelveTor.Droid.Registration.Views
{
    public interface IErrorContent
    {
        bool ErrorCanClose { get; }
        string ErrorActionName { get; }
        string ErrorTitle { get; }
        string ErrorMessage { get; }
        Task ErrorActionAsync();
    }
}
