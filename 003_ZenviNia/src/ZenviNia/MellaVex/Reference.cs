namespace ZenviNia.MellaVex {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://submit.example", ConfigurationName="ServiceGGServer.IServiceGGServer")]
    public interface IServiceGGServer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://submit.example/IServiceGGServer/LicenseRequest", ReplyAction="http://submit.example/IServiceGGServer/LicenseRequestResponse")]
        string LicenseRequest(string client, string xmlString, string appName, string userName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://submit.example/IServiceGGServer/LicenseRequest", ReplyAction="http://submit.example/IServiceGGServer/LicenseRequestResponse")]
        System.Threading.Tasks.Task<string> LicenseRequestAsync(string client, string xmlString, string appName, string userName);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IServiceGGServerChannel : ZenviNia.MellaVex.IServiceGGServer, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceGGServerClient : System.ServiceModel.ClientBase<ZenviNia.MellaVex.IServiceGGServer>, ZenviNia.MellaVex.IServiceGGServer {
        
        public ServiceGGServerClient() {
        }
        
        public ServiceGGServerClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceGGServerClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceGGServerClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceGGServerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string LicenseRequest(string client, string xmlString, string appName, string userName) {
            return base.Channel.LicenseRequest(client, xmlString, appName, userName);
        }
        
        public System.Threading.Tasks.Task<string> LicenseRequestAsync(string client, string xmlString, string appName, string userName) {
            return base.Channel.LicenseRequestAsync(client, xmlString, appName, userName);
        }
    }
}
