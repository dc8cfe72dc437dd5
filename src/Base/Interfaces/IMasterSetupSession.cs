namespace torneTec.SetupGen.MasterSetup.Base.Interfaces
{
    /// <summary>
    /// The setup session as App drives it.
    /// </summary>
    public interface IMasterSetupSession
    {
        bool IsExclusive { get; }
        bool IsInitialized { get; }
        bool SequenceStartedByUser { get; }
        bool CanUninstallMasterSetupAtFinish { get; }
        bool CanShutDownMachineAtFinish { get; }
        int StartUp();
        bool MasterSetupMain();
        void TriggerRaiseInstallSessionLoaded();
        bool EvaluatePendingRestart();
        void RemoveReleaseArp();
        void UninstallMasterSetup();
    }
}
