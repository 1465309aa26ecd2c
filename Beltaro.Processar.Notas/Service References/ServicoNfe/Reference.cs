namespace Beltaro.Processar.Notas.ServicoNfe {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.nfe-servico.example/nfe", ConfigurationName="ServicoNfe.ServicoConsultaSoap")]
    public interface ServicoConsultaSoap {

        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/Consulta", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse Consulta(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/Consulta", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse> ConsultaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaEPEC", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse ConsultaEPEC(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaEPEC", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse> ConsultaEPECAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaCompleta", ReplyAction="*")]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse ConsultaCompleta(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.nfe-servico.example/nfe/ConsultaCompleta", ReplyAction="*")]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse> ConsultaCompletaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Consulta", WrapperNamespace="http://www.nfe-servico.example/nfe", IsWrapped=true)]
    public partial class ConsultaRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConsultaResponse", WrapperNamespace="http://www.nfe-servico.example/nfe", IsWrapped=true)]
    public partial class ConsultaResponse {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConsultaEPEC", WrapperNamespace="http://www.nfe-servico.example/nfe", IsWrapped=true)]
    public partial class ConsultaEPECRequest {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ConsultaEPECResponse", WrapperNamespace="http://www.nfe-servico.example/nfe", IsWrapped=true)]
    public partial class ConsultaEPECResponse {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultaCompletaRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaCompleta", Namespace="http://www.nfe-servico.example/nfe", Order=0)]
        public Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequestBody Body;
        
        public ConsultaCompletaRequest() {
        }
        
        public ConsultaCompletaRequest(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.nfe-servico.example/nfe")]
    public partial class ConsultaCompletaRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string xmlHeader;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string xmlConsulta;
        
        public ConsultaCompletaRequestBody() {
        }
        
        public ConsultaCompletaRequestBody(string xmlHeader, string xmlConsulta) {
            this.xmlHeader = xmlHeader;
            this.xmlConsulta = xmlConsulta;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultaCompletaResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultaCompletaResponse", Namespace="http://www.nfe-servico.example/nfe", Order=0)]
        public Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponseBody Body;
        
        public ConsultaCompletaResponse() {
        }
        
        public ConsultaCompletaResponse(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.nfe-servico.example/nfe")]
    public partial class ConsultaCompletaResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string ConsultaCompletaResult;
        
        public ConsultaCompletaResponseBody() {
        }
        
        public ConsultaCompletaResponseBody(string ConsultaCompletaResult) {
            this.ConsultaCompletaResult = ConsultaCompletaResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ServicoConsultaSoapClient : System.ServiceModel.ClientBase<Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap>, Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap {
        
        public ServicoConsultaSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.Consulta(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request) {
            return base.Channel.Consulta(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaResponse> Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.ConsultaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaRequest request) {
            return base.Channel.ConsultaAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.ConsultaEPEC(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request) {
            return base.Channel.ConsultaEPEC(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECResponse> Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.ConsultaEPECAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaEPECRequest request) {
            return base.Channel.ConsultaEPECAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.ConsultaCompleta(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request) {
            return base.Channel.ConsultaCompleta(request);
        }
        
        public string ConsultaCompleta(string xmlHeader, string xmlConsulta) {
            Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest inValue = new Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest();
            inValue.Body = new Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequestBody();
            inValue.Body.xmlHeader = xmlHeader;
            inValue.Body.xmlConsulta = xmlConsulta;
            Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse retVal = ((Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap)(this)).ConsultaCompleta(inValue);
            return retVal.Body.ConsultaCompletaResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaResponse> Beltaro.Processar.Notas.ServicoNfe.ServicoConsultaSoap.ConsultaCompletaAsync(Beltaro.Processar.Notas.ServicoNfe.ConsultaCompletaRequest request) {
            return base.Channel.ConsultaCompletaAsync(request);
        }
    }
}
