namespace IXNEVAN.SSP.Data.CloudIntegration {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CloudIntegration.ICloudIntegration")]
    public interface ICloudIntegration {
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/CreateUser", ReplyAction="http://tempuri.org/ICloudIntegration/CreateUserResponse")]
        CreateUserResponse CreateUser(CreateUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/CreateUser", ReplyAction="http://tempuri.org/ICloudIntegration/CreateUserResponse")]
        System.Threading.Tasks.Task<CreateUserResponse> CreateUserAsync(CreateUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/UserExists", ReplyAction="http://tempuri.org/ICloudIntegration/UserExistsResponse")]
        UserExistsResponse UserExists(UserExistsRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/UserExists", ReplyAction="http://tempuri.org/ICloudIntegration/UserExistsResponse")]
        System.Threading.Tasks.Task<UserExistsResponse> UserExistsAsync(UserExistsRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetProvisioningStatus", ReplyAction="http://tempuri.org/ICloudIntegration/GetProvisioningStatusResponse")]
        GetProvisioningStatusResponse GetProvisioningStatus(GetProvisioningStatusRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetProvisioningStatus", ReplyAction="http://tempuri.org/ICloudIntegration/GetProvisioningStatusResponse")]
        System.Threading.Tasks.Task<GetProvisioningStatusResponse> GetProvisioningStatusAsync(GetProvisioningStatusRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/CreateCustomer", ReplyAction="http://tempuri.org/ICloudIntegration/CreateCustomerResponse")]
        CreateCustomerResponse CreateCustomer(CreateCustomerRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/CreateCustomer", ReplyAction="http://tempuri.org/ICloudIntegration/CreateCustomerResponse")]
        System.Threading.Tasks.Task<CreateCustomerResponse> CreateCustomerAsync(CreateCustomerRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/DisableUser", ReplyAction="http://tempuri.org/ICloudIntegration/DisableUserResponse")]
        DisableUserResponse DisableUser(DisableUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/DisableUser", ReplyAction="http://tempuri.org/ICloudIntegration/DisableUserResponse")]
        System.Threading.Tasks.Task<DisableUserResponse> DisableUserAsync(DisableUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/EnableUser", ReplyAction="http://tempuri.org/ICloudIntegration/EnableUserResponse")]
        EnableUserResponse EnableUser(EnableUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/EnableUser", ReplyAction="http://tempuri.org/ICloudIntegration/EnableUserResponse")]
        System.Threading.Tasks.Task<EnableUserResponse> EnableUserAsync(EnableUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/UpdateUser", ReplyAction="http://tempuri.org/ICloudIntegration/UpdateUserResponse")]
        UpdateUserResponse UpdateUser(UpdateUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/UpdateUser", ReplyAction="http://tempuri.org/ICloudIntegration/UpdateUserResponse")]
        System.Threading.Tasks.Task<UpdateUserResponse> UpdateUserAsync(UpdateUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/AddCustomerDomain", ReplyAction="http://tempuri.org/ICloudIntegration/AddCustomerDomainResponse")]
        AddCustomerDomainResponse AddCustomerDomain(AddCustomerDomainRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/AddCustomerDomain", ReplyAction="http://tempuri.org/ICloudIntegration/AddCustomerDomainResponse")]
        System.Threading.Tasks.Task<AddCustomerDomainResponse> AddCustomerDomainAsync(AddCustomerDomainRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetUser", ReplyAction="http://tempuri.org/ICloudIntegration/GetUserResponse")]
        GetUserResponse GetUser(GetUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetUser", ReplyAction="http://tempuri.org/ICloudIntegration/GetUserResponse")]
        System.Threading.Tasks.Task<GetUserResponse> GetUserAsync(GetUserRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerShortCode", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerShortCodeResponse")]
        GetCustomerShortCodeResponse GetCustomerShortCode(GetCustomerShortCodeRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerShortCode", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerShortCodeResponse")]
        System.Threading.Tasks.Task<GetCustomerShortCodeResponse> GetCustomerShortCodeAsync(GetCustomerShortCodeRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/AddUserToGroup", ReplyAction="http://tempuri.org/ICloudIntegration/AddUserToGroupResponse")]
        AddUserToGroupResponse AddUserToGroup(AddUserToGroupRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/AddUserToGroup", ReplyAction="http://tempuri.org/ICloudIntegration/AddUserToGroupResponse")]
        System.Threading.Tasks.Task<AddUserToGroupResponse> AddUserToGroupAsync(AddUserToGroupRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/RemoveUserFromGroup", ReplyAction="http://tempuri.org/ICloudIntegration/RemoveUserFromGroupResponse")]
        RemoveUserFromGroupResponse RemoveUserFromGroup(RemoveUserFromGroupRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/RemoveUserFromGroup", ReplyAction="http://tempuri.org/ICloudIntegration/RemoveUserFromGroupResponse")]
        System.Threading.Tasks.Task<RemoveUserFromGroupResponse> RemoveUserFromGroupAsync(RemoveUserFromGroupRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/RequestPasswordChange", ReplyAction="http://tempuri.org/ICloudIntegration/RequestPasswordChangeResponse")]
        RequestPasswordChangeResponse RequestPasswordChange(RequestPasswordChangeRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/RequestPasswordChange", ReplyAction="http://tempuri.org/ICloudIntegration/RequestPasswordChangeResponse")]
        System.Threading.Tasks.Task<RequestPasswordChangeResponse> RequestPasswordChangeAsync(RequestPasswordChangeRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerDomains", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerDomainsResponse")]
        GetCustomerDomainsResponse GetCustomerDomains(GetCustomerDomainsRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerDomains", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerDomainsResponse")]
        System.Threading.Tasks.Task<GetCustomerDomainsResponse> GetCustomerDomainsAsync(GetCustomerDomainsRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerUsers", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerUsersResponse")]
        GetCustomerUsersResponse GetCustomerUsers(GetCustomerUsersRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerUsers", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerUsersResponse")]
        System.Threading.Tasks.Task<GetCustomerUsersResponse> GetCustomerUsersAsync(GetCustomerUsersRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerUsersWithMinimalData", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerUsersWithMinimalDataResponse")]
        GetCustomerUsersWithMinimalDataResponse GetCustomerUsersWithMinimalData(GetCustomerUsersWithMinimalDataRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerUsersWithMinimalData", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerUsersWithMinimalDataResponse")]
        System.Threading.Tasks.Task<GetCustomerUsersWithMinimalDataResponse> GetCustomerUsersWithMinimalDataAsync(GetCustomerUsersWithMinimalDataRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerResellerInfo", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerResellerInfoResponse")]
        GetCustomerResellerInfoResponse GetCustomerResellerInfo(GetCustomerResellerInfoRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetCustomerResellerInfo", ReplyAction="http://tempuri.org/ICloudIntegration/GetCustomerResellerInfoResponse")]
        System.Threading.Tasks.Task<GetCustomerResellerInfoResponse> GetCustomerResellerInfoAsync(GetCustomerResellerInfoRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/ConnectionTest", ReplyAction="http://tempuri.org/ICloudIntegration/ConnectionTestResponse")]
        ConnectionTestResponse ConnectionTest(ConnectionTestRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/ConnectionTest", ReplyAction="http://tempuri.org/ICloudIntegration/ConnectionTestResponse")]
        System.Threading.Tasks.Task<ConnectionTestResponse> ConnectionTestAsync(ConnectionTestRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetEnvironment", ReplyAction="http://tempuri.org/ICloudIntegration/GetEnvironmentResponse")]
        GetEnvironmentResponse GetEnvironment(GetEnvironmentRequest request);
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudIntegration/GetEnvironment", ReplyAction="http://tempuri.org/ICloudIntegration/GetEnvironmentResponse")]
        System.Threading.Tasks.Task<GetEnvironmentResponse> GetEnvironmentAsync(GetEnvironmentRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class CloudIntegrationClient : System.ServiceModel.ClientBase<ICloudIntegration>, ICloudIntegration {
        
        public CloudIntegrationClient() {
        }
        
        public CloudIntegrationClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CloudIntegrationClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CloudIntegrationClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CloudIntegrationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public CreateUserResponse CreateUser(CreateUserRequest request) {
            return base.Channel.CreateUser(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<CreateUserResponse> CreateUserAsync(CreateUserRequest request) {
            return base.Channel.CreateUserAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public UserExistsResponse UserExists(UserExistsRequest request) {
            return base.Channel.UserExists(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<UserExistsResponse> UserExistsAsync(UserExistsRequest request) {
            return base.Channel.UserExistsAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetProvisioningStatusResponse GetProvisioningStatus(GetProvisioningStatusRequest request) {
            return base.Channel.GetProvisioningStatus(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetProvisioningStatusResponse> GetProvisioningStatusAsync(GetProvisioningStatusRequest request) {
            return base.Channel.GetProvisioningStatusAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public CreateCustomerResponse CreateCustomer(CreateCustomerRequest request) {
            return base.Channel.CreateCustomer(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<CreateCustomerResponse> CreateCustomerAsync(CreateCustomerRequest request) {
            return base.Channel.CreateCustomerAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public DisableUserResponse DisableUser(DisableUserRequest request) {
            return base.Channel.DisableUser(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<DisableUserResponse> DisableUserAsync(DisableUserRequest request) {
            return base.Channel.DisableUserAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public EnableUserResponse EnableUser(EnableUserRequest request) {
            return base.Channel.EnableUser(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<EnableUserResponse> EnableUserAsync(EnableUserRequest request) {
            return base.Channel.EnableUserAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public UpdateUserResponse UpdateUser(UpdateUserRequest request) {
            return base.Channel.UpdateUser(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<UpdateUserResponse> UpdateUserAsync(UpdateUserRequest request) {
            return base.Channel.UpdateUserAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public AddCustomerDomainResponse AddCustomerDomain(AddCustomerDomainRequest request) {
            return base.Channel.AddCustomerDomain(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<AddCustomerDomainResponse> AddCustomerDomainAsync(AddCustomerDomainRequest request) {
            return base.Channel.AddCustomerDomainAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetUserResponse GetUser(GetUserRequest request) {
            return base.Channel.GetUser(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetUserResponse> GetUserAsync(GetUserRequest request) {
            return base.Channel.GetUserAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetCustomerShortCodeResponse GetCustomerShortCode(GetCustomerShortCodeRequest request) {
            return base.Channel.GetCustomerShortCode(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetCustomerShortCodeResponse> GetCustomerShortCodeAsync(GetCustomerShortCodeRequest request) {
            return base.Channel.GetCustomerShortCodeAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public AddUserToGroupResponse AddUserToGroup(AddUserToGroupRequest request) {
            return base.Channel.AddUserToGroup(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<AddUserToGroupResponse> AddUserToGroupAsync(AddUserToGroupRequest request) {
            return base.Channel.AddUserToGroupAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public RemoveUserFromGroupResponse RemoveUserFromGroup(RemoveUserFromGroupRequest request) {
            return base.Channel.RemoveUserFromGroup(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<RemoveUserFromGroupResponse> RemoveUserFromGroupAsync(RemoveUserFromGroupRequest request) {
            return base.Channel.RemoveUserFromGroupAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public RequestPasswordChangeResponse RequestPasswordChange(RequestPasswordChangeRequest request) {
            return base.Channel.RequestPasswordChange(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<RequestPasswordChangeResponse> RequestPasswordChangeAsync(RequestPasswordChangeRequest request) {
            return base.Channel.RequestPasswordChangeAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetCustomerDomainsResponse GetCustomerDomains(GetCustomerDomainsRequest request) {
            return base.Channel.GetCustomerDomains(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetCustomerDomainsResponse> GetCustomerDomainsAsync(GetCustomerDomainsRequest request) {
            return base.Channel.GetCustomerDomainsAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetCustomerUsersResponse GetCustomerUsers(GetCustomerUsersRequest request) {
            return base.Channel.GetCustomerUsers(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetCustomerUsersResponse> GetCustomerUsersAsync(GetCustomerUsersRequest request) {
            return base.Channel.GetCustomerUsersAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetCustomerUsersWithMinimalDataResponse GetCustomerUsersWithMinimalData(GetCustomerUsersWithMinimalDataRequest request) {
            return base.Channel.GetCustomerUsersWithMinimalData(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetCustomerUsersWithMinimalDataResponse> GetCustomerUsersWithMinimalDataAsync(GetCustomerUsersWithMinimalDataRequest request) {
            return base.Channel.GetCustomerUsersWithMinimalDataAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetCustomerResellerInfoResponse GetCustomerResellerInfo(GetCustomerResellerInfoRequest request) {
            return base.Channel.GetCustomerResellerInfo(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetCustomerResellerInfoResponse> GetCustomerResellerInfoAsync(GetCustomerResellerInfoRequest request) {
            return base.Channel.GetCustomerResellerInfoAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public ConnectionTestResponse ConnectionTest(ConnectionTestRequest request) {
            return base.Channel.ConnectionTest(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<ConnectionTestResponse> ConnectionTestAsync(ConnectionTestRequest request) {
            return base.Channel.ConnectionTestAsync(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public GetEnvironmentResponse GetEnvironment(GetEnvironmentRequest request) {
            return base.Channel.GetEnvironment(request);
        }
        
        // CODEGEN: Parameter 'request' requires additional schema information that is not encoded by the .NET Framework.
        public System.Threading.Tasks.Task<GetEnvironmentResponse> GetEnvironmentAsync(GetEnvironmentRequest request) {
            return base.Channel.GetEnvironmentAsync(request);
        }
    }
}
