namespace ZenviNia
{
    /// <summary>
    /// The use case the ggSSI components work in; components solve only while one is active.
    /// </summary>
    internal static class ggSpatialControl
    {
        internal static string ActiveUseCase = "Structural Analysis";
    }
    internal static class ggUseCaseManager
    {
        internal enum UseCaseState { Valid, Undefined, Error }
        /// <summary>
        /// Valid while a use case is active; Undefined, with a message, when none is.
        /// </summary>
        internal static UseCaseState checkUseCase(ref string message)
        {
            if (!string.IsNullOrWhiteSpace(ggSpatialControl.ActiveUseCase))
                return UseCaseState.Valid;
            message = "No use case is active";
            return UseCaseState.Undefined;
        }
    }
}

namespace ZenviNia.GH
{
    // Stages of a staged solution (SolutionWatcher): a component marked with one of these is
    // locked and released in that stage; decomposing components are never locked.
    public interface ggGHDecomposeComponent { }
    public interface ggGHImportModel { }
    public interface ggGHFirstSolve { }
    public interface ggGHStaged { }
}
