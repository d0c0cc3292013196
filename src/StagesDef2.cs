using System;

/// <summary>
/// The stages of each category, indexed by (int)ScenarioType, then by stage.
/// </summary>
[Serializable]
public class StagesDef2
{
    public StageDef[][] stages;

    public StageDef GetStage(Blackboard.ScenarioType _category, int _stage)
    {
        return stages[(int)_category][_stage];
    }
}
