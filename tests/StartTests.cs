using Xunit;

public class StartTests : TestGame
{
    [Fact]
    public void HomeStartsWithoutErrors()
    {
        Load("Home");
        Wait(2);
        NoErrors();
    }
}
