namespace UtilityManager.BoundaryConditions
{
    // FrmSelectColumns has "using UtilityManager.BoundaryConditions;" but uses nothing from it;
    // a namespace exists only when it holds a type, so this empty one keeps that using valid.
    internal static class Placeholder
    {
    }
}
