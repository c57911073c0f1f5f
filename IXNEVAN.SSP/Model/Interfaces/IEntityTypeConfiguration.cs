namespace IXNEVAN.SSP.Model.Interfaces
{
    /// <summary>
    /// Marks an EF mapping class; SspDbContext adds every exported one to its model.
    /// </summary>
    public interface IEntityTypeConfiguration
    {
    }
}
