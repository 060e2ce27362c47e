// Stand-in for the FFImageLoading library, whose namespaces the app imports but calls nothing from.
namespace FFImageLoading
{
    public class ImageService
    {
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync
    {
    }
}

namespace FFImageLoading.Extensions
{
    public static class UnitsExtensions
    {
    }
}
