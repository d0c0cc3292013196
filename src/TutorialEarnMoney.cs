/// <summary>
/// Reports false from ShouldPlay; Begin defers a frame, waits for a career click, then any race
/// click.
/// </summary>
public class TutorialEarnMoney : TutorialBosses2
{
    protected override bool ShouldPlay()
    {
        return false;
    }

    protected override void Begin()
    {
        TRN2Utils.DoOnNextFrame(this, delegate
        {
            WaitCareerClick(delegate
            {
                WaitAnyRaceClick();
            });
        });
    }
}
