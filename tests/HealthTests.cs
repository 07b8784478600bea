/*
 * Checks that OnDie fires once when health reaches zero across two frames, stays silent on further
 * damage, and fires again after a disable and re-enable.
 */
using Xunit;

public class HealthTests : Scene
{
    [Fact]
    public void DamageDownToZeroOverTwoFramesFiresOnDieOnceUntilReenabled()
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
        health.gameObject.SetActive(false);
        health.gameObject.SetActive(true);
        health.Dodelta(-30);
        Assert.Equal(2, died);
    }
}
