/*
 * Converts between integers, byte arrays and hexadecimal text, and builds and checks certificate
 * data through COM components resolved from ProgIDs. BuidInfo splits a stored certificate string
 * into a body and four 4-digit hex fields, and decodes two of them into a start and a step.
 * ObtemDadosAdicionais uses that start and step to generate a hex sequence from sines, with the
 * encoded start and step embedded in it. That sequence is appended to data from
 * CertificadoDigitalRepositorio to form the buffer. ObtemInfo and VerificaChave pass a certificate
 * and buffer to the COM components after a key check, and ObtemDadosAdicionais also leaves its
 * results in static properties shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BlocoX.Utils
{
    public static class Conversao
    {
        /// <summary>
        /// X2 pads to at least two uppercase digits: 5 gives "05", 255 gives "FF", 300 gives "12C".
        /// A negative value gives all eight digits of its 32-bit two's complement, e.g. -1 gives
        /// "FFFFFFFF".
        /// </summary>
        public static string IntToHexaDecimal(this int numero)
        {
            return numero.ToString("X2");
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, which is little-endian on typical hardware,
        /// so 10000 (0x2710) gives bytes 0x10, 0x27.
        /// </summary>
        public static byte[] ConvertIntToByteArray(short d)
        {
            return BitConverter.GetBytes(d);
        }

        /// <summary>
        /// Reads only the first two bytes as a short and widens it to double.
        /// </summary>
        public static double ConvertByteArrayToInt(byte[] b)
        {
            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        /// Each byte becomes two hex digits in array order, so bytes 0x10, 0x27 give "1027".
        /// </summary>
        public static string ConvertByteArrayToString(byte[] b)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte bt in b)
            {
                string hexa = IntToHexaDecimal(bt);
                sb.Append(hexa);
            }
            return sb.ToString();
        }
    }

    public class ProcessorClass
    {

        /// <summary>
        /// Overwritten by ObtemDadosAdicionais on every call; being static, the last call's value
        /// is seen by all callers.
        /// </summary>
        private static string HexI { get; set; }
        private static string HexR { get; set; }
        /// <summary>
        /// Holds the generated hex sequence before HexI and HexR are inserted into it.
        /// </summary>
        public static string strValor { get; private set; }

        /// <summary>
        /// Builds a fresh array on each call by lowering every character code of each stored entry
        /// by one. Entries 0 and 13 are passed to GetTypeFromProgID, and entries 1, 5, 10, 11 and
        /// 12 are member names invoked on those types.
        /// </summary>
        private static string[] Lista()
        {
            String[] msg = { "MoTfdvsjuz/Dpnqbdu611", "Jojujbmj{f", "JtBenjojtusbups", "JoufsobmJE", "Sfbe", "Ejtqptf",
                "DifdlEbuf", "EbztUpFyqjsf", "EbjmzVtfMjnju", "DpodvssfouTfttjpotMjnju", "CvjmeCvggfs", "MpbeCvggfs",
                "TbwfCvggfs", "MoTfdvsjuz/TusjohCvggfs" };

            int totalI = msg.Count();
            for (int i = 0; i < totalI; i++)
            {
                char[] Objt = msg[i].ToCharArray();
                int totalJ = Objt.Count();
                msg[i] = "";
                for (int j = 0; j < totalJ; j++)
                {
                    msg[i] += ((char)(Objt[j] - 1)).ToString();
                }
            }
            return msg;
        }

        /// <summary>
        /// Returns the text produced by member 12 of the second component for (buffer,
        /// certificado). It returns an empty string when the key check fails, when either value is
        /// empty, or when anything throws, because the catch turns every exception into "".
        /// </summary>
        public static string ObtemInfo(string certificado, string buffer)
        {
            String[] msg = Lista();

            string ax = "";
            try
            {
                Type InvokedType = Type.GetTypeFromProgID(msg[0]);
                object InvokedObject = Activator.CreateInstance(InvokedType);
                Type InvokedType_Stringfy= Type.GetTypeFromProgID(msg[13]);
                object InvokedObject_Stringfy = Activator.CreateInstance(InvokedType_Stringfy);

                //verifica chave
                if (!(bool)InvokedType.InvokeMember(msg[1], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject, null))
                {
                    throw new Exception("Para utilização de certificados digitais do banco de dados é necessário utilizar uma chave Beltaro no computador.");
                }
                // With a certificate but no buffer, the buffer is first fetched from member 10 of
                // the second component.
                if (certificado.Length > 0 && string.IsNullOrEmpty(buffer))
                {
                    buffer = InvokedType_Stringfy.InvokeMember(msg[10], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject_Stringfy, null).ToString();
                }
                if (buffer.Length > 0 && certificado.Length > 0)
                {
                    object[] lp = { buffer, certificado };
                    object retorno = InvokedType_Stringfy.InvokeMember(msg[12], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject_Stringfy, lp);
                    ax += retorno.ToString();
                }
                // Member 5 of the first component is invoked last on the success path.
                InvokedType.InvokeMember(msg[5], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject, null);
                return ax;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// montar informações de cripto
        /// </summary>
        /// <param name="listaDeCertificados"></param>
        /// <param name="certificado"></param>
        /// <param name="buffer"></param>
        public static void BuidInfo(Beltaro.BlocoX.Transmissao.PriviNia.DTO.CertificadoDigitalDTO listaDeCertificados, out string certificado, out string buffer, System.Data.SqlClient.SqlConnection sqlconnection)
        {
            certificado = "";//certificado principal
            buffer = "";//infos adicionais  

            // The first 4 characters and the 4 characters starting 12 from the end are hex fields
            // to decode. The last 8 characters are two 4-character fields kept as they are, and
            // the rest is the body. The string must be at least 16 characters long, or Substring
            // or Remove throws.
            int tamanho = listaDeCertificados.Certificado.Length;

            string hexaInicioRaizDefault = listaDeCertificados.Certificado.Substring(tamanho - 8, 4);//hexa Inicio 4  
            string hexaRazaoPiDefault = listaDeCertificados.Certificado.Substring(tamanho - 4, 4);//hexa Razao Pi 4
            //
            string hexaInicioCalcular = listaDeCertificados.Certificado.Substring(0, 4);//hexa Inicio 4  
            string hexaRazaoPiCalcular = listaDeCertificados.Certificado.Substring(tamanho - 12, 4);//hexa Razao Pi 4  

            decimal decimalInicio = ConvertHexaDecimalToDecimal(hexaInicioCalcular);//decimal inicio
            decimal decimaRazaoPi = ConvertHexaDecimalToDecimal(hexaRazaoPiCalcular);//decimal Razao Pi
            //remove init raizpi
            string certificadoLimpo = listaDeCertificados.Certificado.Remove(tamanho - 12, 12).Remove(0, 4);
            certificado = hexaInicioRaizDefault + certificadoLimpo + hexaRazaoPiDefault;  
            string rz = string.Empty;
            string inicio = string.Empty;
            string infos = string.Empty;
            // The two decoded values seed the sequence; a field that decodes to zero makes
            // ObtemDadosAdicionais pick a random value instead.
            ObtemDadosAdicionais(out infos, out rz, out inicio, decimalInicio, decimaRazaoPi);//calcula na propria lib o hexadecimalsin  

            string listaCertificados = Beltaro.BlocoX.Repositorio.CertificadoDigitalRepositorio.ObterInformacoesAdicionais(listaDeCertificados.CODIGO_FILIAL, sqlconnection);
            // TransformarInfos returns "" if either part is null or empty, so buffer can come back
            // empty.
            string BufferRetorno = new ProcessorClass().TransformarInfos(listaCertificados, infos);//monta string cripto  
            buffer = BufferRetorno;
        }

        /// <summary>
        /// Unlike ObtemInfo, exceptions reach the caller: a failed key check throws a message
        /// asking for a new certificate, and COM errors propagate. With a non-empty buffer, retorno
        /// receives the text from member 11 called with (buffer, certificado); otherwise it stays
        /// "".
        /// </summary>
        public static void VerificaChave(string certificado, string buffer, out string retorno)
        {
            String[] msg = Lista();
            retorno = "";
            Type InvokedType = Type.GetTypeFromProgID(msg[0]);
            Type InvokedType_Stringfy = Type.GetTypeFromProgID(msg[13]);
            object InvokedObject = Activator.CreateInstance(InvokedType);
            object InvokedObject_Stringfy = Activator.CreateInstance(InvokedType_Stringfy);
            //verifica chave
            if (!(bool)InvokedType.InvokeMember(msg[1], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject, null))
            {
                throw new Exception("Foi definido que o certificado digital utilizado é do banco de dados.\nPara utilização de certificados digitais do banco de dados é necessário utilizar uma chave Beltaro no computador.\nConfigure um novo certificado digital!");
            }
            //chama a rotina que monta a string de retorno
            if (buffer.Length > 0)
            {
                object[] lp = { buffer, certificado };
                object retornoBuffer = InvokedType_Stringfy.InvokeMember(msg[11], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject_Stringfy, lp);
                var retornoBufferStr = retornoBuffer.ToString();
                retorno = retornoBuffer.ToString();
            }
            InvokedType.InvokeMember(msg[5], System.Reflection.BindingFlags.InvokeMethod, null, InvokedObject, null);
        }


        /// <summary>
        /// Converte de Hexadecimal para Decimal 
        /// </summary>
        /// <param name="sHexaDecimal"></param>
        /// <returns></returns>
        public static decimal ConvertHexaDecimalToDecimal(string sHexaDecimal)
        {
            // Needs at least 4 hex digits, because each pair becomes one byte and the first two
            // bytes are read as a machine-order short, then divided by 10000. For example, "1027"
            // gives bytes 0x10, 0x27, the short 10000 on little-endian hardware, and the result
            // 1.0; an odd trailing digit is ignored.
            byte[] t = new byte[sHexaDecimal.Length / 2];
            for (int i = 0; i < sHexaDecimal.Length / 2; i++)
            {
                t[i] = System.Convert.ToByte(sHexaDecimal.Substring(2 * i, 2), 16);
            }
            decimal rr = (System.Convert.ToDecimal(System.BitConverter.ToInt16(t, 0)) / 10000M);
            return rr;
        }

        /// <summary>
        /// Builds 94 values that start at inicio + razao and grow by razao each step. When the next
        /// value would pass pi, the sequence restarts near zero at razao/10000 (rounded to 9
        /// places) plus i/10000; if the very first value passes pi, it is razao/10000 alone. Each
        /// value's sine, rounded to 6 places, is scaled by 255, rounded to an int and written with
        /// IntToHexaDecimal.
        /// </summary>
        public static void ObtemDadosAdicionais(out string info, out string ini, out string rz, Decimal inicio = 0, Decimal razao = 0)
        {
            Random random = new Random();
            // A zero argument is replaced by a random value rounded to 4 places: a start from 0 up
            // to about pi, or a step from 0 up to 1.
            decimal decInicio = (inicio == 0) ? (decimal)Math.Round(random.NextDouble() * Math.PI, 4) : inicio;//random nextdouble  
            decimal decRazao = (razao == 0) ? (decimal)Math.Round(random.NextDouble(), 4) : razao;//random nextdouble 
            decimal semFimPiOrigem = 3.14159265358979M;

            decimal semFimPiArredondado = Math.Round(decRazao / 10000, 9);


            decimal saida = 0.00m;
            StringBuilder stringBuilder = new StringBuilder();
            List<decimal> listDecimal = new List<decimal>();
            List<decimal> listDecimalSin = new List<decimal>();
            List<decimal> listDecimalSinMult = new List<decimal>();
            List<string> listDecimalSinHexa = new List<string>();

            // Worked example with inicio 0.5 and razao 1.0: the values run 1.5, 2.5, then 3.5
            // passes pi, so the third is 0.0001 + 0.0003 = 0.0004. Their sines 0.997495, 0.598472
            // and 0.0004 scale to 254, 153 and 0, giving "FE", "99" and "00".
            for (int i = 1; i < 95; i++)
            {
                if (i == 1)
                {
                    if ((decInicio + decRazao) > semFimPiOrigem)
                    {
                        saida = semFimPiArredondado;
                        listDecimal.Add(saida);
                    }
                    else
                    {
                        saida = decInicio + decRazao;
                        listDecimal.Add(saida);
                    }
                }
                else
                {
                    if ((saida + decRazao > semFimPiOrigem))
                    {
                        saida = semFimPiArredondado + (decimal)i / 10000M;
                        listDecimal.Add(saida);
                    }
                    else
                    {
                        saida += decRazao;
                        listDecimal.Add(saida);
                    }
                }
            }
            foreach (var item in listDecimal)
            {
                double radianos = Convert.ToDouble(item);
                decimal retorno = Math.Round(Convert.ToDecimal(Math.Sin(Convert.ToDouble(item))), 6);
                listDecimalSin.Add(retorno);
            }
            foreach (var item in listDecimalSin)
            {
                // Convert.ToInt32 rounds half to even. Negative sines give negative ints, which
                // are written as eight digits, so the string length depends on the values.
                listDecimalSinMult.Add(Convert.ToInt32(item * 255M));
            }
            foreach (var item in listDecimalSinMult)
            {
                string hexa = Conversao.IntToHexaDecimal((int)item);
                listDecimalSinHexa.Add(hexa);
            }
            if (listDecimalSinHexa.Count > 0)
            {
                foreach (var item in listDecimalSinHexa)
                {
                    stringBuilder.Append(item);
                }
            }
            strValor = stringBuilder.ToString();

            // Both values fit in a short, and each encodes as 4 hex digits in the format
            // ConvertHexaDecimalToDecimal reads back. For example, a start of 1.0 becomes 10000,
            // then "1027", then 1.0 again.
            short ini1 = Convert.ToInt16(decInicio * 10000M);//short = 0,2 byte / int = 0,4
            short ra = Convert.ToInt16(decRazao * 10000M);//short = 0,2 byte / int = 0,4

            byte[] bytesInicio1 = Conversao.ConvertIntToByteArray(ini1);
            byte[] bytesRazao = Conversao.ConvertIntToByteArray(ra);

            HexI = Conversao.ConvertByteArrayToString(bytesInicio1);
            HexR = Conversao.ConvertByteArrayToString(bytesRazao);

            // The 94 values give at least 188 digits, so both positions always exist. The position
            // 113 counts the 4 characters of HexI already inserted at 19.
            stringBuilder.Insert(19, HexI);
            stringBuilder.Insert(113, HexR);

            // ini and rz receive the encoded start and step; info holds the sequence with both
            // embedded.
            ini = HexI;
            rz = HexR;
            info = stringBuilder.ToString();

        }

        public string TransformarInfos(string s1, string s2)
        {
            // Returns "" when either part is null or empty, otherwise s1 followed by s2.
            if (string.IsNullOrEmpty(s1) || string.IsNullOrEmpty(s2))
                return "";
            return s1 + s2;
        }
    }
}
