namespace IXNEVAN.SSP.Module.SelfService.Integration.Commands.KeyValueManager
{
    /// <summary>
    /// The value a manager keeps under its key: the last id it gave out.
    /// </summary>
    public class LastIdItem<T>
    {
        public LastIdItem(T lastId)
        {
            LastId = lastId;
        }

        /// <summary>
        /// T is whatever id type the owning manager uses; nothing here increments it.
        /// </summary>
        public T LastId { get; set; }
    }
}
