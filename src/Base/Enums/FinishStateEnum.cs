namespace torneTec.SetupGen.MasterSetup.Base.Enums
{
    /// <summary>
    /// Result of an installation run.
    /// </summary>
    public enum FinishStateEnum
    {
        Successful,
        PartialEffective,
        FinishImpacted
    }
}
