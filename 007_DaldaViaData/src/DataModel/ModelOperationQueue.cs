/*
 * Collects pending model operations in order under a lock and compacts them as they arrive. An
 * update is dropped when a pending update or create on the same element already covers it. A
 * delete removes every earlier operation on its element, and is itself dropped when one of those
 * was a create. IsReadOnly freezes the queue so that enqueue and clear throw, and the lock and
 * list are rebuilt both on construction and before data-contract deserialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel
{
    [DataContract]
    internal sealed class ModelOperationQueue
    {
        private bool readOnly;
        /// <summary>
        /// Guards the list and the read-only flag during enqueue, clear and setting IsReadOnly.
        /// </summary>
        private object pendingOperationsLockObject = new object();

        private List<Operation> pendingOperations = new List<Operation>();

        public ModelOperationQueue()
        {
            this.InitializeObject();
        }

        public bool IsReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                lock (this.pendingOperationsLockObject)
                {
                    this.readOnly = value;
                }
            }
        }

        /// <summary>
        /// Serialized member; it returns the live list rather than a copy, so reads from outside do
        /// not take the lock.
        /// </summary>
        [DataMember]
        public List<Operation> PendingOperations
        {
            get { return this.pendingOperations; }
        }

        /// <summary>
        /// DataContractSerializer runs no constructors or field initializers, so without this the
        /// lock object and list would be null when members are filled in.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            this.InitializeObject();
        }

        public void EnqueueOperation(Operation operation)
        {
            lock (this.pendingOperationsLockObject)
            {
                // Checked inside the lock, so a concurrent switch to read-only cannot slip in
                // between the check and the change.
                if (this.IsReadOnly)
                {
                    ThrowReadOnlyException("EnqueueOperation");
                }

                var skip = false;

                // Append Operation Optimize #1
                var operationUpdate = operation as UpdateOperation;
                if (operationUpdate != null)
                {
                    // skip adding operation
                    for (var i = this.pendingOperations.Count - 1; i >= 0; i--)
                    {
                        var pendingOperation = this.pendingOperations[i];

                        if (pendingOperation.Element == operationUpdate.Element)
                        {
                            // 1. UpdatePersitentOperation.Element == operation.Element && UpdatePersitentOperation.PropertyName == operation.PropertyName

                            // if there is an operation already, we ignore this one
                            var persitentOperationUpdate = pendingOperation as UpdateOperation;
                            if (persitentOperationUpdate != null)
                            {
                                if (persitentOperationUpdate.PropertyName == operationUpdate.PropertyName)
                                {
                                    skip = true;
                                    break;
                                }
                            }

                            // 2. CreatePersitentOperation.Element == operation.Element && CreatePersitentOperation.Value == operation.Value
                            var persitentOperationCreate = pendingOperation as CreateOperation;
                            if (persitentOperationCreate != null )
                            {
                                // The elements were already matched by reference, so both sides
                                // read the property from the same object, and a pending create of
                                // the element normally absorbs the update.
                                if ((null == persitentOperationCreate.Element.GetMember(operationUpdate.PropertyName) &&
                                     null == operationUpdate.Element.GetMember(operationUpdate.PropertyName)) ||
                                     (persitentOperationCreate.Element.GetMember(operationUpdate.PropertyName).Equals(
                                        operationUpdate.Element.GetMember(operationUpdate.PropertyName))))

                                {
                                    skip = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Append Operation Optimize #2
                var operationDelete = operation as DeleteOperation;
                if (null != operationDelete)
                {
                    // ToList takes a copy, so removing from pendingOperations inside the loop
                    // below does not disturb the iteration.
                    var operationsDeletingElement =
                        this.pendingOperations.Where(o => o.Element == operationDelete.Element).ToList();

                    if (operationsDeletingElement.Count() > 0)
                    {
                        // continue only with the DeletePersistentOperation
                        // remove the previously added operation

                        var createOperationFound = false;
                        foreach (var pendingOperation in operationsDeletingElement)
                        {
                            // This is an exact type match, so subclasses of CreateOperation do not
                            // count. E.g. [Create(A), Update(A)] then Delete(A) leaves nothing,
                            // while [Update(A)] then Delete(A) leaves [Delete(A)].
                            if (pendingOperation.GetType() == typeof (CreateOperation))
                            {
                                createOperationFound = true;
                            }

                            this.pendingOperations.Remove(pendingOperation);
                        }

                        // Skip DeleteOperation if CreateOperation exists
                        skip = createOperationFound;
                    }
                }

                if (!skip)
                {
                    this.pendingOperations.Add(operation);
                }
            }
        }

        public void ClearPendingOperations()
        {
            lock (this.pendingOperationsLockObject)
            {
                if (this.IsReadOnly)
                {
                    ThrowReadOnlyException("ClearPendingOperations");
                }

                this.pendingOperations.Clear();
            }
        }

        private void ThrowReadOnlyException(string methodName)
        {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Method {0} cannot be called as long as object is read only. You have to set IsReadOnly to false first.", methodName));
        }

        private void InitializeObject()
        {
            this.pendingOperationsLockObject = new object();
            this.pendingOperations = new List<Operation>();
        }
    }
}
