using System;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Beltaro.BlocoX.Transmissao.PriviNia.WebServiceBlocoX
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WebServiceBlocoX.RecepcaoSoap")]
    public interface RecepcaoSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Consultar", ReplyAction="*")]
        ConsultarResponse Consultar(ConsultarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Consultar", ReplyAction="*")]
        System.Threading.Tasks.Task<ConsultarResponse> ConsultarAsync(ConsultarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Enviar", ReplyAction="*")]
        EnviarResponse Enviar(EnviarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Enviar", ReplyAction="*")]
        System.Threading.Tasks.Task<EnviarResponse> EnviarAsync(EnviarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Validar", ReplyAction="*")]
        ValidarResponse Validar(ValidarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Validar", ReplyAction="*")]
        System.Threading.Tasks.Task<ValidarResponse> ValidarAsync(ValidarRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultarSituacaoPafEcf", ReplyAction="*")]
        ConsultarSituacaoPafEcfResponse ConsultarSituacaoPafEcf(ConsultarSituacaoPafEcfRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ConsultarSituacaoPafEcf", ReplyAction="*")]
        System.Threading.Tasks.Task<ConsultarSituacaoPafEcfResponse> ConsultarSituacaoPafEcfAsync(ConsultarSituacaoPafEcfRequest request);
    }
}
