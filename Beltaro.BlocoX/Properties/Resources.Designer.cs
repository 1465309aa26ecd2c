namespace Beltaro.BlocoX.Properties {
    /// <summary>
    ///   Uma classe de recurso de tipo de alto nível, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retorna a classe ResourceManager armazenada em cache nesta classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Beltaro.BlocoX.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa Classe de recurso de tipo de alto nível.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a &lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-8&quot;?&gt;
        ///&lt;xsd:schema xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot;&gt;
        ///  &lt;xsd:element name=&quot;BLocoX_Estoque&quot;&gt;
        ///    &lt;xsd:complexType&gt;
        ///      &lt;xsd:sequence&gt;
        ///        &lt;xsd:element minOccurs=&quot;0&quot; maxOccurs=&quot;1&quot; ref=&quot;Cabecalho&quot; /&gt;
        ///        &lt;xsd:element minOccurs=&quot;0&quot; maxOccurs=&quot;unbounded&quot; ref=&quot;Mensagem&quot; /&gt;
        ///      &lt;/xsd:sequence&gt;
        ///    &lt;/xsd:complexType&gt;
        ///  &lt;/xsd:element&gt;
        ///  &lt;xsd:element name=&quot;Cabecalho&quot;&gt;
        ///    &lt;xsd:complexType&gt;
        ///      &lt;xsd:sequence&gt;
        ///        &lt;xsd:element minOccurs=&quot;1&quot; maxOccurs=&quot;1&quot; name=&quot;DataHoraInicioArquivo&quot; type=&quot;xsd:dateTime&quot; /&gt;
        ///        &lt;xsd:elemen [o restante da cadeia de caracteres foi truncado]&quot;;.
        /// </summary>
        internal static string XML_XSD_ESTOQUE_BLOCOX {
            get {
                return ResourceManager.GetString("XML_XSD_ESTOQUE_BLOCOX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a &lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-8&quot;?&gt;
        ///&lt;xsd:schema xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot;&gt;
        ///  &lt;xsd:element name=&quot;BLocoX_ReducaoZ&quot;&gt;
        ///    &lt;xsd:complexType&gt;
        ///      &lt;xsd:sequence&gt;
        ///        &lt;xsd:element minOccurs=&quot;0&quot; maxOccurs=&quot;1&quot; ref=&quot;Cabecalho&quot; /&gt;
        ///        &lt;xsd:element minOccurs=&quot;0&quot; maxOccurs=&quot;unbounded&quot; ref=&quot;Mensagem&quot; /&gt;
        ///      &lt;/xsd:sequence&gt;
        ///    &lt;/xsd:complexType&gt;
        ///  &lt;/xsd:element&gt;
        ///  &lt;xsd:element name=&quot;Cabecalho&quot;&gt;
        ///    &lt;xsd:complexType&gt;
        ///      &lt;xsd:sequence&gt;
        ///        &lt;xsd:element minOccurs=&quot;1&quot; maxOccurs=&quot;1&quot; name=&quot;DataHoraInicio&quot; type=&quot;xsd:dateTime&quot; /&gt;
        ///      [o restante da cadeia de caracteres foi truncado]&quot;;.
        /// </summary>
        internal static string XML_XSD_REDUCAOZ_BLOCOX {
            get {
                return ResourceManager.GetString("XML_XSD_REDUCAOZ_BLOCOX", resourceCulture);
            }
        }
    }
}
