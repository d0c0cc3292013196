/*
 * Checks the handicap StateCareer derives from the player's car against a ladder of three races at
 * 0.5, 0.6 and 0.7, and against a boss. Specs sets all three values alike. These tests touch no
 * engine, so they sit outside the Engine collection.
 */
using Xunit;
using CPU = Blackboard.RaceConfig.CPUSettings;

public class HandicapTests
{
    private static CPU Specs(float _v)
    {
        return new CPU(_v, _v, _v);
    }

    private static readonly CPU[] races = { Specs(0.5f), Specs(0.6f), Specs(0.7f) };

    [Fact]
    public void LadderHandicapFollowsWherePlayerStands()
    {
        // At 0.4, below the stage 0 race: target CPU 8 and offset 10.
        Blackboard.RaceConfig.HandicapSettings weak = StateCareer.GetHandicap(races, Specs(0.4f), 0);
        Assert.Equal(8, weak.targetCPU);
        Assert.Equal(10f, weak.handicapOffset);

        Blackboard.RaceConfig.HandicapSettings ahead = StateCareer.GetHandicap(races, Specs(0.55f), 0);
        Assert.Equal(0, ahead.targetCPU);
        Assert.Equal(-11.25f, ahead.handicapOffset, 3);
        Assert.Equal(ahead.handicapOffset, ahead.hardPathOffset);

        // The same 0.55 car at stage 1, below its 0.6 race: target 2, offset -3, limits -0.3 to
        // 0.3.
        Blackboard.RaceConfig.HandicapSettings behind = StateCareer.GetHandicap(races, Specs(0.55f), 1);
        Assert.Equal(2, behind.targetCPU);
        Assert.Equal(-3f, behind.handicapOffset, 3);
        Assert.Equal(-0.3f, behind.minHandicap);
        Assert.Equal(0.3f, behind.maxHandicap);

        // Matching every race on every spec puts the player past them all.
        Assert.Equal(0, StateCareer.GetHandicap(races, Specs(0.7f), 2).targetCPU);
    }

    [Fact]
    public void BossHandicapDependsOnMatchingEverySpec()
    {
        Blackboard.RaceConfig.HandicapSettings stronger = StateCareer.GetBossHandicap(Specs(0.56f), Specs(0.6f));
        Assert.Equal(-8f, stronger.handicapOffset, 3);
        Assert.Equal(0, stronger.targetCPU);
        Assert.Equal(-0.4f, stronger.minHandicap);
        Assert.Equal(0.4f, stronger.maxHandicap);

        // A 0.5 boss, below the player's 0.56, flips the offset to 10.5.
        Assert.Equal(10.5f, StateCareer.GetBossHandicap(Specs(0.56f), Specs(0.5f)).handicapOffset, 3);
    }
}
