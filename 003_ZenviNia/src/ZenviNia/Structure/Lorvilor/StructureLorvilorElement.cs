/*
 * Lists line, surface and volume element formulations and volume shapes. The line and surface
 * kinds default to None.
 */
using GS = ZenviNia.Structure.GSA;
using ZenviNia.Structure.Elements;
namespace ZenviNia.Structure.Lorvilor
{
    public enum LineElementType { None, Bar, ThickBeam, ThickCrossSectionBeam, ThickBeamTorsionalWarping, ThickCrossSectionBeamTorsionalWarping, ThinBeam};
    public enum SurfaceElementType { None, ThickShell, ThinShell, FlatThinShell, SpaceMembrane };
    /// <summary>
    /// There is no None member, so the default is ExplicitDynamics.
    /// </summary>
    public enum VolumeElementType { ExplicitDynamics, Stress, StructuralComposites, TwoPhase};
    public enum VolumeShapeType { Hexahedral, Pentahedral, Tetrahedral};
}
