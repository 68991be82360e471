namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// Entry of HaloTableUC's halo list; the grid itself holds the values.
    /// </summary>
    class HaloTable
    {
    }
}
