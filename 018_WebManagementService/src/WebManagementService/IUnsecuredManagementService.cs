/*
 * Declares the WCF contract for password operations that run without a login.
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
