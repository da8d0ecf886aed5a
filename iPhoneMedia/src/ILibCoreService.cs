/*
 * Describes the core runtime service. It takes environment data through InitialzieEnv and exposes
 * product identity, language, a debug flag, and several mutex names as plain strings. It also
 * exposes the program, resource, configuration and workspace helpers declared in this namespace.
 */
namespace iPhoneMedia
{
    using System;

    public interface ILibCoreService : ILibRuntimeBusService, ILibBusServiceBase, ILibServiceDescBase
    {
        string GetIPCServerKey();
        void InitialzieEnv(LibEnvInfo envIndo);

        string AnyDoorInstanceMutex { get; }

        ICostomMode CostomMode { get; }

        string CurrentLanguage { get; }

        /// <summary>
        /// This is a LibPhoneCategory flags value, so it can hold one category or a combination of
        /// several, such as iOS | Android (3).
        /// </summary>
        LibPhoneCategory CurrentPhoneCategory { get; set; }

        ProductKind CurrentProduct { get; }

        string CurrentProductVersion { get; set; }

        string CurrentProductZone { get; }

        bool IsDebugEnv { get; }

        string PCSuiteMainStartedMutex { get; }

        string ProductMutex { get; }

        DateTime ProductStratTime { get; }

        string ProductTypeCode { get; }

        ILibProgramFunc ProgramFunc { get; set; }

        ProgramKind ProgramKind { get; }

        string QuickInstallInstanceMutex { get; }

        ILibResourceManager ResourceManager { get; set; }

        string RestructPCSuiteInstanceMutex { get; }

        string SingleProgressMutex { get; }

        ILibSyncCfgInfo SyncCfgInfo { get; }

        IWorkspaceHelper Workspace { get; }

        WorkStationKind WorkStationKind { get; }
    }
}
