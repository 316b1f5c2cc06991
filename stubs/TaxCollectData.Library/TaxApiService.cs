/*
 * Stand-in for the tax authority's client library TaxCollectData.Library and for its service,
 * neither of which is here. The service answers in-process, from what it receives, and keeps what
 * it was sent for the life of the process; the base address is stored and never called. Calls
 * before Init, and calls without a token from RequestToken, are refused: SendInvoices answers with
 * the reason in Body.Errors, the other calls throw. Each invoice sent is checked as the service
 * would check it, and the inquiries report the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxCollectData.Library.Dto;
using TaxCollectData.Library.Dto.Config;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Properties;
using TaxCollectData.Library.Dto.Transfer;

namespace TaxCollectData.Library.Business
{
    public class TaxApiService
    {
        public static TaxApiService Instance { get; } = new TaxApiService();

        public TaxApis TaxApis { get; } = new TaxApis();

        public TaxIdGenerator TaxIdGenerator { get; } = new TaxIdGenerator();

        public void Init(string clientId, SignatoryConfig signatory, NormalProperties properties, string baseUrl)
        {
            TaxApis.Init(clientId, signatory, baseUrl);
        }
    }

    public class TaxIdGenerator
    {
        /// <summary>
        /// The memory ID, the days from 1970 to the date in five hex digits, the serial in ten hex
        /// digits, and a check digit over the three.
        /// </summary>
        public string GenerateTaxId(string memoryId, long serial, DateTime date)
        {
            var days = (long)(date.Date - new DateTime(1970, 1, 1)).TotalDays;
            var id = (memoryId ?? "") + days.ToString("X5") + serial.ToString("X10");
            return id + id.Sum(c => c) % 10;
        }
    }

    public class TaxApis
    {
        class Sent
        {
            public string Uid;
            public string ReferenceNumber;
            public string ClientId;
            public InquiryData Data;
        }

        readonly List<Sent> sent = new List<Sent>();
        readonly HashSet<string> issued = new HashSet<string>();
        string clientId;
        string baseUrl;
        TokenModel token;

        internal void Init(string clientId, SignatoryConfig signatory, string baseUrl)
        {
            if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(signatory?.PrivateKey))
                throw new ArgumentException("A client ID and a private key are needed.");
            this.clientId = clientId;
            this.baseUrl = baseUrl;
            token = null;
        }

        /// <summary>
        /// Why a call is refused: no Init, or no valid token when one is needed; null when it may go on.
        /// </summary>
        string Refusal(bool needsToken)
        {
            if (clientId == null)
                return "The service is not initialised.";
            if (needsToken && (token == null || !issued.Contains(token.Token) || token.ExpiresIn <= DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()))
                return "The request carries no valid token.";
            return null;
        }

        void Check(bool needsToken)
        {
            var refusal = Refusal(needsToken);
            if (refusal != null)
                throw new InvalidOperationException(refusal);
        }

        public ServerInformationModel GetServerInformation()
        {
            Check(false);
            return new ServerInformationModel();
        }

        public TokenModel RequestToken()
        {
            Check(false);
            var model = new TokenModel { Token = Guid.NewGuid().ToString("N"), ExpiresIn = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeMilliseconds() };
            issued.Add(model.Token);
            return model;
        }

        public void SetToken(TokenModel model)
        {
            token = model;
        }

        public EconomicCodeModel GetEconomicCodeInformation(string economicCode)
        {
            Check(true);
            return new EconomicCodeModel();
        }

        public FiscalInformationModel GetFiscalInformation(string fiscalId)
        {
            Check(true);
            return new FiscalInformationModel();
        }

        public HttpResponse<AsyncResponseModel> SendInvoices(List<InvoiceDto> invoices)
        {
            var body = new AsyncResponseModel();
            var refusal = Refusal(true);
            if (refusal != null)
            {
                body.Errors = new List<ErrorModel> { new ErrorModel { Detail = refusal } };
                return new HttpResponse<AsyncResponseModel> { Body = body };
            }
            body.Result = new List<PacketResponse>();
            body.Errors = new List<ErrorModel>();
            foreach (var invoice in invoices ?? new List<InvoiceDto>())
            {
                if (invoice?.Header == null)
                {
                    body.Result.Add(new PacketResponse { Uid = Guid.NewGuid().ToString(), ErrorCode = "The invoice has no header." });
                    continue;
                }
                var record = new Sent { Uid = Guid.NewGuid().ToString(), ReferenceNumber = Guid.NewGuid().ToString(), ClientId = clientId, Data = Inspect(invoice) };
                sent.Add(record);
                body.Result.Add(new PacketResponse { Uid = record.Uid, ReferenceNumber = record.ReferenceNumber });
            }
            return new HttpResponse<AsyncResponseModel> { Body = body };
        }

        public List<InquiryResultModel> InquiryByReferenceId(List<string> referenceIds)
        {
            Check(true);
            return sent.Where(s => referenceIds.Contains(s.ReferenceNumber)).Select(Result).ToList();
        }

        public List<InquiryResultModel> InquiryByUidAndFiscalId(List<UidAndFiscalId> ids)
        {
            Check(true);
            return sent.Where(s => ids.Any(i => i.Uid == s.Uid && i.FiscalId == s.ClientId)).Select(Result).ToList();
        }

        static InquiryResultModel Result(Sent s) => new InquiryResultModel { Data = s.Data };

        /// <summary>
        /// Errors: a header without tax ID, time or seller ID; a line without goods ID or unit, or
        /// whose amounts disagree with each other; header totals that disagree with the lines.
        /// Warning: payments that do not add up to the bill.
        /// </summary>
        static InquiryData Inspect(InvoiceDto invoice)
        {
            var data = new InquiryData();
            void Error(string code, string message) => data.error.Add(new InquiryMessage { code = code, message = message, errorType = "ERROR" });
            var h = invoice.Header;
            if (string.IsNullOrWhiteSpace(h.Taxid))
                Error("taxid", "The invoice has no tax ID.");
            if (h.Indatim == null)
                Error("indatim", "The invoice has no time.");
            if (string.IsNullOrWhiteSpace(h.Tins))
                Error("tins", "The invoice has no seller ID.");
            if (invoice.Body != null)
            {
                for (var i = 0; i < invoice.Body.Count; i++)
                {
                    var line = invoice.Body[i];
                    if (string.IsNullOrWhiteSpace(line.Sstid))
                        Error("sstid", $"Line {i + 1} has no goods ID.");
                    if (string.IsNullOrWhiteSpace(line.Mu))
                        Error("mu", $"Line {i + 1} has no unit.");
                    if (line.Fee * line.Am != line.Prdis || line.Prdis - line.Dis != line.Adis || line.Adis + line.Vam + line.Vop != line.Tsstam)
                        Error("line", $"The amounts of line {i + 1} disagree.");
                }
                void Total(string code, decimal? total, Func<InvoiceBodyDto, decimal?> line)
                {
                    if (total != invoice.Body.Sum(l => line(l) ?? 0))
                        Error(code, $"The total {code} disagrees with the lines.");
                }
                Total("tprdis", h.Tprdis, l => l.Prdis);
                Total("tdis", h.Tdis, l => l.Dis);
                Total("tadis", h.Tadis, l => l.Adis);
                Total("tvam", h.Tvam, l => l.Vam);
                Total("tbill", h.Tbill, l => l.Tsstam);
            }
            if (invoice.Payments != null && invoice.Payments.Sum(p => p.Pv ?? 0) != (h.Tbill ?? 0))
                data.warning.Add(new InquiryMessage { code = "pv", message = "The payments do not add up to the bill.", errorType = "WARNING" });
            data.success = data.error.Count == 0;
            return data;
        }
    }
}
