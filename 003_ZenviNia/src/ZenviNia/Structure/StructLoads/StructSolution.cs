/*
 * Lists spacer force save targets, solution types and relaxation types. Both solution enums
 * default to UNDEF.
 */
namespace ZenviNia.Structure.StructLoads
{
    public enum SAVESPACERLOAD { SAVE_SPACER_FORCE_TO_ELEM, SAVE_SPACER_FORCE_TO_SPACER, SAVE_SPACER_FORCE_TO_NONE}
    public enum SOLUTION {  UNDEF, STATIC, MODAL, RITZ, BUCKLING, STATIC_PD, MODAL_PD, RITZ_PD, MASS, STATIC_NL_PD, INFLUENCE}
    public enum SOLUTIONRELAX {  UNDEF, STATIC_NL, BUCKLING_NL, FORM_FINDING, BUCKLING_MEMB };
}
