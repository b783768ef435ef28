/*
 * Entity kinds, with undefined at 0. The namespace casing differs from SELMELIN.Data, so C# treats
 * it as a separate namespace.
 */
namespace Selmelin.Data.Services
{
    public enum EntityTypes
    {
        undefined = 0,
        questionnaires = 1,
        spifs = 2
    }
}
