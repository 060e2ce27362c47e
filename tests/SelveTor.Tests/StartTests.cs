namespace SelveTor.Tests
{
    public class StartTests
    {
    }
}
