/*
 * Stand-in for the tax authority's client library TaxCollectData.Library, which is not served:
 * its data types, with the members that CalsaTia's TaxLib and FactorFrm use. TaxApiService.cs
 * holds the service side.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace TaxCollectData.Library.Dto
{
    public class HttpResponse<T>
    {
        public T Body { get; set; }
    }
}

namespace TaxCollectData.Library.Dto.Config
{
    public class SignatoryConfig
    {
        public SignatoryConfig(string privateKey)
        {
            PrivateKey = privateKey;
        }

        public string PrivateKey { get; }
    }
}

namespace TaxCollectData.Library.Dto.Properties
{
    public class NormalProperties
    {
    }
}

namespace TaxCollectData.Library.Dto.Content
{
    public class InvoiceDto
    {
        public InvoiceHeaderDto Header { get; set; }
        public List<InvoiceBodyDto> Body { get; set; }
        public List<PaymentDto> Payments { get; set; }
    }

    public class InvoiceHeaderDto
    {
        public int? Inty { get; set; }
        public int? Inp { get; set; }
        public string Inno { get; set; }
        public int? Ins { get; set; }
        public string Tins { get; set; }
        public long? Indatim { get; set; }
        public long? Indati2m { get; set; }
        public string Taxid { get; set; }
        public int? Tob { get; set; }
        public string Tinb { get; set; }
        public string Sbc { get; set; }
        public string Bpc { get; set; }
        public string Bbc { get; set; }
        public decimal? Tprdis { get; set; }
        public decimal? Tdis { get; set; }
        public decimal? Tadis { get; set; }
        public decimal? Todam { get; set; }
        public decimal? Tbill { get; set; }
        public int? Setm { get; set; }
        public decimal? Cap { get; set; }
        public decimal? Insp { get; set; }
        public decimal? Tvam { get; set; }
        public decimal? Tvop { get; set; }
        public decimal? Tax17 { get; set; }
        public string Irtaxid { get; set; }
        public string Bid { get; set; }
    }

    public class InvoiceBodyDto
    {
        public string Sstid { get; set; }
        public string Sstt { get; set; }
        public decimal? Am { get; set; }
        public string Mu { get; set; }
        public decimal? Fee { get; set; }
        public decimal? Prdis { get; set; }
        public decimal? Dis { get; set; }
        public decimal? Adis { get; set; }
        public decimal? Vra { get; set; }
        public decimal? Vam { get; set; }
        public decimal? Vop { get; set; }
        public decimal? Tsstam { get; set; }
    }

    public class PaymentDto
    {
        public string Iinn { get; set; }
        public string Acn { get; set; }
        public string Trmn { get; set; }
        public int? Pmt { get; set; }
        public string Trn { get; set; }
        public string Pcn { get; set; }
        public string Pid { get; set; }
        public long? Pdt { get; set; }
        public decimal? Pv { get; set; }
    }
}

namespace TaxCollectData.Library.Dto.Transfer
{
    public class TokenModel
    {
        public string Token { get; set; }
        /// <summary>When the token expires, in Unix milliseconds.</summary>
        public long ExpiresIn { get; set; }
    }

    public class ServerInformationModel
    {
    }

    public class EconomicCodeModel
    {
    }

    public class FiscalInformationModel
    {
    }

    public class UidAndFiscalId
    {
        public UidAndFiscalId(string uid, string fiscalId)
        {
            Uid = uid;
            FiscalId = fiscalId;
        }

        public string Uid { get; }
        public string FiscalId { get; }
    }

    public class PacketResponse
    {
        public string Uid { get; set; }
        public string ReferenceNumber { get; set; }
        public string ErrorCode { get; set; }
    }

    public class ErrorModel
    {
        public string Detail { get; set; }
    }

    public class AsyncResponseModel
    {
        public List<PacketResponse> Result { get; set; }
        public List<ErrorModel> Errors { get; set; }
    }

    public class InquiryResultModel
    {
        public InquiryData Data { get; set; }
    }

    public class InquiryMessage
    {
        public string code { get; set; }
        public string message { get; set; }
        public string errorType { get; set; }
    }

    /// <summary>
    /// The outcome of an invoice's checks; its text is the service's JSON of it.
    /// </summary>
    public class InquiryData
    {
        public bool success { get; set; }
        public List<InquiryMessage> error { get; set; } = new List<InquiryMessage>();
        public List<InquiryMessage> warning { get; set; } = new List<InquiryMessage>();

        public override string ToString() => JsonSerializer.Serialize(this);
    }
}
