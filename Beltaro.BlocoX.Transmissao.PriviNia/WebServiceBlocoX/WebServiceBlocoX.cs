namespace Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX
{
    using System.Diagnostics;
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class SivEcfWebServiceException : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string detailsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public string details {
            get {
                return this.detailsField;
            }
            set {
                this.detailsField = value;
                this.RaisePropertyChanged("details");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", ConfigurationName="WebServiceBlocoX.RecepcaoSoap")]
    public interface RecepcaoSoap
    {

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Consultar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SivEcfWebServiceException), Action="http://webservice.ecf.tributos.sef.sc.gov.br/Consultar/IntegracaoSivEcfException" +
            "", Name="SivEcfWebServiceException", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConsultarResponse Consultar(ConsultarRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Consultar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarResponse")]
        System.Threading.Tasks.Task<ConsultarResponse> ConsultarAsync(ConsultarRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Enviar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/EnviarResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SivEcfWebServiceException), Action="http://webservice.ecf.tributos.sef.sc.gov.br/Enviar/IntegracaoSivEcfException" +
            "", Name="SivEcfWebServiceException", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EnviarResponse Enviar(EnviarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Enviar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/EnviarResponse")]
        System.Threading.Tasks.Task<EnviarResponse> EnviarAsync(EnviarRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Validar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ValidarResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SivEcfWebServiceException), Action="http://webservice.ecf.tributos.sef.sc.gov.br/Validar/IntegracaoSivEcfException" +
            "", Name="SivEcfWebServiceException", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ValidarResponse Validar(ValidarRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/Validar", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ValidarResponse")]
        System.Threading.Tasks.Task<ValidarResponse> ValidarAsync(ValidarRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarSituacaoPafEcf", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarSituacaoPafEcfResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SivEcfWebServiceException), Action="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarSituacaoPafEcf/IntegracaoSivEc" +
            "fException", Name="SivEcfWebServiceException", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ConsultarSituacaoPafEcfResponse ConsultarSituacaoPafEcf(ConsultarSituacaoPafEcfRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarSituacaoPafEcf", ReplyAction="http://webservice.ecf.tributos.sef.sc.gov.br/ConsultarSituacaoPafEcfResponse")]
        System.Threading.Tasks.Task<ConsultarSituacaoPafEcfResponse> ConsultarSituacaoPafEcfAsync(ConsultarSituacaoPafEcfRequest request);
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EnviarRequest
    {

        private EnviarRequestBody bodyField;

        public EnviarRequest()
        {
        }

        public EnviarRequest(EnviarRequestBody Body)
        {
            this.bodyField = Body;
        }
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Enviar", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public EnviarRequestBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class EnviarRequestBody
    {
        private byte[] pXmlZipadoField;

        public EnviarRequestBody()
        {
        }

        public EnviarRequestBody(byte[] pXmlZipado)
        {
            this.pXmlZipadoField = pXmlZipado;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public byte[] pXmlZipado
        {
            get
            {
                return this.pXmlZipadoField;
            }
            set
            {
                this.pXmlZipadoField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EnviarResponse
    {

        private EnviarResponseBody returnField;
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EnviarResponse", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public EnviarResponseBody Body
        {
            get
            {
                return this.returnField;
            }
            set
            {
                this.returnField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class EnviarResponseBody
    {
        private string EnviarResultField;

        public EnviarResponseBody()
        {
        }

        public EnviarResponseBody(string EnviarResult)
        {
            this.EnviarResultField = EnviarResult;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string EnviarResult
        {
            get
            {
                return this.EnviarResultField;
            }
            set
            {
                this.EnviarResultField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultarRequest
    {

        private ConsultarRequestBody bodyField;

        public ConsultarRequest()
        {
        }

        public ConsultarRequest(ConsultarRequestBody Body)
        {
            this.bodyField = Body;
        }

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Consultar", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ConsultarRequestBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ConsultarRequestBody
    {
        private string pReciboField;

        public ConsultarRequestBody()
        {
        }

        public ConsultarRequestBody(string pRecibo)
        {
            this.pReciboField = pRecibo;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string pRecibo
        {
            get
            {
                return this.pReciboField;
            }
            set
            {
                this.pReciboField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultarResponse
    {

        private ConsultarResponseBody bodyField;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultarResponse", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ConsultarResponseBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ConsultarResponseBody
    {
        private string ConsultarResultField;

        public ConsultarResponseBody()
        {
        }

        public ConsultarResponseBody(string ConsultarResult)
        {
            this.ConsultarResultField = ConsultarResult;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ConsultarResult
        {
            get
            {
                return this.ConsultarResultField;
            }
            set
            {
                this.ConsultarResultField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ValidarRequest
    {

        private ValidarRequestBody bodyField;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Validar", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ValidarRequestBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ValidarRequestBody
    {
        private bool pValidarPafEcfEEcfField;

        private bool pValidarAssinaturaDigitalField;

        private string pXmlField;

        public ValidarRequestBody()
        {
        }

        public ValidarRequestBody(bool pValidarPafEcfEEcf, bool pValidarAssinaturaDigital, string pXml)
        {
            this.pValidarPafEcfEEcfField = pValidarPafEcfEEcf;
            this.pValidarAssinaturaDigitalField = pValidarAssinaturaDigital;
            this.pXmlField = pXml;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool pValidarPafEcfEEcf
        {
            get
            {
                return this.pValidarPafEcfEEcfField;
            }
            set
            {
                this.pValidarPafEcfEEcfField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool pValidarAssinaturaDigital
        {
            get
            {
                return this.pValidarAssinaturaDigitalField;
            }
            set
            {
                this.pValidarAssinaturaDigitalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string pXml
        {
            get
            {
                return this.pXmlField;
            }
            set
            {
                this.pXmlField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ValidarResponse
    {

        private ValidarResponseBody bodyField;
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ValidarResponse", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ValidarResponseBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ValidarResponseBody
    {
        private string ValidarResultField;

        public ValidarResponseBody()
        {
        }

        public ValidarResponseBody(string ValidarResult)
        {
            this.ValidarResultField = ValidarResult;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ValidarResult
        {
            get
            {
                return this.ValidarResultField;
            }
            set
            {
                this.ValidarResultField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultarSituacaoPafEcfRequest
    {

        private ConsultarSituacaoPafEcfRequestBody bodyField;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultarSituacaoPafEcf", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ConsultarSituacaoPafEcfRequestBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ConsultarSituacaoPafEcfRequestBody
    {
        private string pXmlField;

        public ConsultarSituacaoPafEcfRequestBody()
        {
        }

        public ConsultarSituacaoPafEcfRequestBody(string pXml)
        {
            this.pXmlField = pXml;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string pXml
        {
            get
            {
                return this.pXmlField;
            }
            set
            {
                this.pXmlField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ConsultarSituacaoPafEcfResponse
    {

        private ConsultarSituacaoPafEcfResponseBody bodyField;

        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConsultarSituacaoPafEcfResponse", Namespace="http://webservice.ecf.tributos.sef.sc.gov.br", Order=0)]
        public ConsultarSituacaoPafEcfResponseBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://webservice.ecf.tributos.sef.sc.gov.br")]
    public partial class ConsultarSituacaoPafEcfResponseBody
    {
        private string ConsultarSituacaoPafEcfResultField;

        public ConsultarSituacaoPafEcfResponseBody()
        {
        }

        public ConsultarSituacaoPafEcfResponseBody(string ConsultarSituacaoPafEcfResult)
        {
            this.ConsultarSituacaoPafEcfResultField = ConsultarSituacaoPafEcfResult;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ConsultarSituacaoPafEcfResult
        {
            get
            {
                return this.ConsultarSituacaoPafEcfResultField;
            }
            set
            {
                this.ConsultarSituacaoPafEcfResultField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RecepcaoSoapClient : System.ServiceModel.ClientBase<WebServiceBlocoX.RecepcaoSoap>, WebServiceBlocoX.RecepcaoSoap 
    {
        
        public RecepcaoSoapClient()
        {
        }
        
        public RecepcaoSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public RecepcaoSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public RecepcaoSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public RecepcaoSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WebServiceBlocoX.ConsultarResponse WebServiceBlocoX.RecepcaoSoap.Consultar(WebServiceBlocoX.ConsultarRequest request)
        {
            return base.Channel.Consultar(request);
        }
        
        public string Consultar(string pRecibo)
        {
            WebServiceBlocoX.ConsultarRequest inValue = new WebServiceBlocoX.ConsultarRequest();
            inValue.Body = new WebServiceBlocoX.ConsultarRequestBody();
            inValue.Body.pRecibo = pRecibo;
            WebServiceBlocoX.ConsultarResponse retVal = ((WebServiceBlocoX.RecepcaoSoap)(this)).Consultar(inValue);
            return retVal.Body.ConsultarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<WebServiceBlocoX.ConsultarResponse> WebServiceBlocoX.RecepcaoSoap.ConsultarAsync(WebServiceBlocoX.ConsultarRequest request)
        {
            return base.Channel.ConsultarAsync(request);
        }
        
        public System.Threading.Tasks.Task<WebServiceBlocoX.ConsultarResponse> ConsultarAsync(string pRecibo)
        {
            WebServiceBlocoX.ConsultarRequest inValue = new WebServiceBlocoX.ConsultarRequest();
            inValue.Body = new WebServiceBlocoX.ConsultarRequestBody();
            inValue.Body.pRecibo = pRecibo;
            return ((WebServiceBlocoX.RecepcaoSoap)(this)).ConsultarAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WebServiceBlocoX.EnviarResponse WebServiceBlocoX.RecepcaoSoap.Enviar(WebServiceBlocoX.EnviarRequest request)
        {
            return base.Channel.Enviar(request);
        }
        
        public string Enviar(byte[] pXmlZipado)
        {
            WebServiceBlocoX.EnviarRequest inValue = new WebServiceBlocoX.EnviarRequest();
            inValue.Body = new WebServiceBlocoX.EnviarRequestBody();
            inValue.Body.pXmlZipado = pXmlZipado;
            WebServiceBlocoX.EnviarResponse retVal = ((WebServiceBlocoX.RecepcaoSoap)(this)).Enviar(inValue);
            return retVal.Body.EnviarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<WebServiceBlocoX.EnviarResponse> WebServiceBlocoX.RecepcaoSoap.EnviarAsync(WebServiceBlocoX.EnviarRequest request)
        {
            return base.Channel.EnviarAsync(request);
        }
        
        public System.Threading.Tasks.Task<WebServiceBlocoX.EnviarResponse> EnviarAsync(byte[] pXmlZipado)
        {
            WebServiceBlocoX.EnviarRequest inValue = new WebServiceBlocoX.EnviarRequest();
            inValue.Body = new WebServiceBlocoX.EnviarRequestBody();
            inValue.Body.pXmlZipado = pXmlZipado;
            return ((WebServiceBlocoX.RecepcaoSoap)(this)).EnviarAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WebServiceBlocoX.ValidarResponse WebServiceBlocoX.RecepcaoSoap.Validar(WebServiceBlocoX.ValidarRequest request)
        {
            return base.Channel.Validar(request);
        }
        
        public string Validar(bool pValidarPafEcfEEcf, bool pValidarAssinaturaDigital, string pXml)
        {
            WebServiceBlocoX.ValidarRequest inValue = new WebServiceBlocoX.ValidarRequest();
            inValue.Body = new WebServiceBlocoX.ValidarRequestBody();
            inValue.Body.pValidarPafEcfEEcf = pValidarPafEcfEEcf;
            inValue.Body.pValidarAssinaturaDigital = pValidarAssinaturaDigital;
            inValue.Body.pXml = pXml;
            WebServiceBlocoX.ValidarResponse retVal = ((WebServiceBlocoX.RecepcaoSoap)(this)).Validar(inValue);
            return retVal.Body.ValidarResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<WebServiceBlocoX.ValidarResponse> WebServiceBlocoX.RecepcaoSoap.ValidarAsync(WebServiceBlocoX.ValidarRequest request)
        {
            return base.Channel.ValidarAsync(request);
        }
        
        public System.Threading.Tasks.Task<WebServiceBlocoX.ValidarResponse> ValidarAsync(bool pValidarPafEcfEEcf, bool pValidarAssinaturaDigital, string pXml)
        {
            WebServiceBlocoX.ValidarRequest inValue = new WebServiceBlocoX.ValidarRequest();
            inValue.Body = new WebServiceBlocoX.ValidarRequestBody();
            inValue.Body.pValidarPafEcfEEcf = pValidarPafEcfEEcf;
            inValue.Body.pValidarAssinaturaDigital = pValidarAssinaturaDigital;
            inValue.Body.pXml = pXml;
            return ((WebServiceBlocoX.RecepcaoSoap)(this)).ValidarAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        WebServiceBlocoX.ConsultarSituacaoPafEcfResponse WebServiceBlocoX.RecepcaoSoap.ConsultarSituacaoPafEcf(WebServiceBlocoX.ConsultarSituacaoPafEcfRequest request)
        {
            return base.Channel.ConsultarSituacaoPafEcf(request);
        }
        
        public string ConsultarSituacaoPafEcf(string pXml)
        {
            WebServiceBlocoX.ConsultarSituacaoPafEcfRequest inValue = new WebServiceBlocoX.ConsultarSituacaoPafEcfRequest();
            inValue.Body = new WebServiceBlocoX.ConsultarSituacaoPafEcfRequestBody();
            inValue.Body.pXml = pXml;
            WebServiceBlocoX.ConsultarSituacaoPafEcfResponse retVal = ((WebServiceBlocoX.RecepcaoSoap)(this)).ConsultarSituacaoPafEcf(inValue);
            return retVal.Body.ConsultarSituacaoPafEcfResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<WebServiceBlocoX.ConsultarSituacaoPafEcfResponse> WebServiceBlocoX.RecepcaoSoap.ConsultarSituacaoPafEcfAsync(WebServiceBlocoX.ConsultarSituacaoPafEcfRequest request)
        {
            return base.Channel.ConsultarSituacaoPafEcfAsync(request);
        }
        
        public System.Threading.Tasks.Task<WebServiceBlocoX.ConsultarSituacaoPafEcfResponse> ConsultarSituacaoPafEcfAsync(string pXml)
        {
            WebServiceBlocoX.ConsultarSituacaoPafEcfRequest inValue = new WebServiceBlocoX.ConsultarSituacaoPafEcfRequest();
            inValue.Body = new WebServiceBlocoX.ConsultarSituacaoPafEcfRequestBody();
            inValue.Body.pXml = pXml;
            return ((WebServiceBlocoX.RecepcaoSoap)(this)).ConsultarSituacaoPafEcfAsync(inValue);
        }
    }
}
