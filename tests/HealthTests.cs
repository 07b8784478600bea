using Xunit;

public class HealthTests : Scene
{
    [Fact]
    public void DamageDownToZeroOverTwoFramesFiresOnDieOnce()
    {
        Load("Level_1");
        var health = One<Health>("Head");
        int died = 0;
        health.OnDie.AddListener(() => died++);
        health.Dodelta(-20);
        Wait(1);
        health.Dodelta(-20);
        health.Dodelta(-20);
        Assert.Equal(1, died);
        Assert.True(health.Die());
    }
}
