/*
 * Exception naming the entity type and numeric id that was not found. For example, type Order with
 * id 42 reads "Entity of type Order and id 42 was not found." followed by a newline and the base
 * message.
 */
using System;

namespace IXNEVAN.SSP.Common.Exceptions
{
    public class EntityNotFoundException<T> : Exception
    {
        private readonly long _entityId;
        public EntityNotFoundException(long entityId)
        {
            _entityId = entityId;
        }

        public override string Message => $"Entity of type {typeof (T).Name} and id {_entityId} was not found." +
                                          Environment.NewLine + base.Message;
    }
}
