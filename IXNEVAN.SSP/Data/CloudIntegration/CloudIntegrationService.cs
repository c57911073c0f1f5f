using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace IXNEVAN.SSP.Data.CloudIntegration
{
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "DisableUser", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class DisableUserRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public DisableUserRequest()
        {
        }

        public DisableUserRequest(string Upn, string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "EnableUser", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class EnableUserRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public EnableUserRequest()
        {
        }

        public EnableUserRequest(string Upn, string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "AddCustomerDomain", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class AddCustomerDomainRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string DomainName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public AddCustomerDomainRequest()
        {
        }

        public AddCustomerDomainRequest(string CustomerShortCode, string DomainName, string ApiUserName, string ApiPassWord)
        {
            this.CustomerShortCode = CustomerShortCode;
            this.DomainName = DomainName;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetUser", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetUserRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public GetUserRequest()
        {
        }

        public GetUserRequest(string Upn, string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetCustomerShortCode", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetCustomerShortCodeRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string DomainName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public GetCustomerShortCodeRequest()
        {
        }

        public GetCustomerShortCodeRequest(string DomainName, string ApiUserName, string ApiPassWord)
        {
            this.DomainName = DomainName;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "AddUserToGroup", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class AddUserToGroupRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string GroupName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public AddUserToGroupRequest()
        {
        }

        public AddUserToGroupRequest(string Upn, string GroupName, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.GroupName = GroupName;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "RemoveUserFromGroup", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class RemoveUserFromGroupRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string GroupName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 3)]
        public string ApiPassWord;

        public RemoveUserFromGroupRequest()
        {
        }

        public RemoveUserFromGroupRequest(string Upn, string GroupName, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.GroupName = GroupName;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "RequestPasswordChange", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class RequestPasswordChangeRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string Upn;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public RequestPasswordChangeRequest()
        {
        }

        public RequestPasswordChangeRequest(string Upn, string ApiUserName, string ApiPassWord)
        {
            this.Upn = Upn;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetCustomerDomains", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetCustomerDomainsRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public GetCustomerDomainsRequest()
        {
        }

        public GetCustomerDomainsRequest(string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetCustomerUsers", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetCustomerUsersRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public GetCustomerUsersRequest()
        {
        }

        public GetCustomerUsersRequest(string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetCustomerUsersWithMinimalData", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetCustomerUsersWithMinimalDataRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string CustomerShortCode;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public GetCustomerUsersWithMinimalDataRequest()
        {
        }

        public GetCustomerUsersWithMinimalDataRequest(string CustomerShortCode, string ApiUserName, string ApiPassWord)
        {
            this.CustomerShortCode = CustomerShortCode;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName = "GetCustomerResellerInfo", WrapperNamespace = "http://tempuri.org/", IsWrapped = true)]
    public class GetCustomerResellerInfoRequest
    {

        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 0)]
        public string DomainName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 1)]
        public string ApiUserName;
        [MessageBodyMemberAttribute(Namespace = "http://tempuri.org/", Order = 2)]
        public string ApiPassWord;

        public GetCustomerResellerInfoRequest()
        {
        }

        public GetCustomerResellerInfoRequest(string DomainName, string ApiUserName, string ApiPassWord)
        {
            this.DomainName = DomainName;
            this.ApiUserName = ApiUserName;
            this.ApiPassWord = ApiPassWord;
        }
    }
}
