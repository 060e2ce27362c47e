// Stand-in for the Android platform: android.util.AttributeSet, the XML attributes of an inflated element.
namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceUri, string name);
    }
}
