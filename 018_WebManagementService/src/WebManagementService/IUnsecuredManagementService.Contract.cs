/*
 * Declares password operations that need no old password: a change keyed by a token, and a reset
 * requested by user name alone.
 */
using System;
using System.ServiceModel;

namespace WebManagementService
{
    [ServiceContract]
    public interface IUnsecuredManagementService
    {
        [OperationContract]
        void ChangePassword(Guid passwordChangeToken, string newPassword);
        [OperationContract]
        void ResetPassword(string userName);
    }
}
