/*
 * Defines the contract for data cookies: each produces its own string form.
 */
namespace IXNEVAN.SSP.Module.SelfService.Model.DataCookie
{
    public interface IDataCookie
    {
        string Serialize();
    }
}
