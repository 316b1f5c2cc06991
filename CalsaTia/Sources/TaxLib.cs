/*
 * Wraps the shared TaxApiService singleton from TaxCollectData.Library for the electronic invoice
 * service. Init must run first to configure the singleton. After that, every public call fetches a
 * new token into the static Token field and installs it on the service before its request.
 * SendInvoices turns a seller, customer, factor and its detail rows into a single InvoiceDto,
 * chosen by factor.Subject, and sends it as a one-item list. While building the invoice, the
 * thread culture is switched to en-US and then restored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TaxCollectData.Library.Business;
using TaxCollectData.Library.Dto.Config;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Properties;
using System.Timers;
using TaxCollectData.Library.Dto.Transfer;
using MeltaTor;
using TaxCollectData.Library.Dto;
using CalsaTia.Model;
using System.Threading;
using System.Globalization;

namespace CalsaTia.Sources
{
    public class TaxLib
    {
        /// <summary>
        /// Holds the token from the most recent GetToken call; it is shared by all static methods.
        /// </summary>
        static TokenModel Token;

        #region API Cals

        /// <summary>
        /// Configures the singleton with the client ID, a signatory built from the private key,
        /// default properties and the service base address. It then requests server information, so
        /// a bad configuration surfaces here before any other call.
        /// </summary>
        public static void Init(string ID, string PrivateKey)
        {
            TaxApiService.Instance.Init(ID, new SignatoryConfig(PrivateKey), new NormalProperties(), "https://sandboxrc.tax.gov.ir/req/api/");
            TaxApiService.Instance.TaxApis.GetServerInformation();
        }

        private static bool IsExpired()
        {
            // Current time in Unix epoch milliseconds, the same unit as Token.ExpiresIn.
            long nowInMillis = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            return nowInMillis >= Token.ExpiresIn - 100000; // token is expired 100s before actual expiration date.
        }

        /// <summary>
        /// Requests a new token and sets it on the service. Each public call does this first, so
        /// requests always carry a freshly issued token.
        /// </summary>
        private static void GetToken()
        {
            Token = TaxApiService.Instance.TaxApis.RequestToken();
            TaxApiService.Instance.TaxApis.SetToken(Token);
        }

        public static EconomicCodeModel GetEconomicCodeInformation(string EconomicalCode)
        {
            GetToken();
            return TaxApiService.Instance.TaxApis.GetEconomicCodeInformation(EconomicalCode);
        }

        public static FiscalInformationModel GetFiscalInformation(string ClientID)
        {
            GetToken();
            return TaxApiService.Instance.TaxApis.GetFiscalInformation(ClientID);
        }

        public static List<InquiryResultModel> InquiryByUID(string UID, string ClientID)
        {
            GetToken();
            // A single UID and ClientID pair is wrapped in a one-item list. The service may still
            // return several results for it.
            var model = new UidAndFiscalId(UID, ClientID);
            return TaxApiService.Instance.TaxApis.InquiryByUidAndFiscalId(new List<UidAndFiscalId> { model });
        }

        public static List<InquiryResultModel> InquiryByReferenceID(string ReferenceNumber, string ClientID)
        {
            GetToken();
            // Only the reference number is sent, as a one-item list.
            return TaxApiService.Instance.TaxApis.InquiryByReferenceId(new List<string> { ReferenceNumber });
        }

        //آیتم 17 - ارزش افزوده مشمول مالیات و عوارض + ارزش افزوده مشمول صرفا مالیات + ارزش افزوده مشمول صرفا عوارض
        public static HttpResponse<AsyncResponseModel> SendInvoices(Seller_Tbl seller , Customer_Tbl customer , Factor_Tbl factor , List<FactorDetail_Tbl> details)
        {
            // The current culture is saved here and restored just before returning, so
            // culture-sensitive formatting during building and sending follows en-US rather than
            // the user's settings.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // Next(999999999) returns 0 to 999999998. This number feeds both the tax ID and the
            // Inno field.
            long internalNumber = new Random().Next(999999999);
            // The factor's date string is converted to a Gregorian date. If the conversion yields
            // no value, .Value throws InvalidOperationException.
            DateTime factorDate = PersianDate.ToGregorianDate(factor.DateStr).Value;
            // A DateTime that is not UTC is taken as local time by DateTimeOffset, so t is the
            // local moment expressed as Unix milliseconds. t is used as both the invoice time and
            // the payment time.
            long t = new DateTimeOffset(factorDate).ToUnixTimeMilliseconds();
            string taxId = TaxApiService.Instance.TaxIdGenerator.GenerateTaxId(seller.UniqueID, internalNumber, factorDate);

            List<InvoiceDto> invoices = new List<InvoiceDto>();

            InvoiceDto invoice = null;

            if (factor.Subject == (int)FactorSubjectEnum.Main) // فروش عمده به مشترک دارای کد اقتصادی)
            {
                // Only this branch writes the newly generated tax ID back onto the factor, so the
                // caller can keep it.
                factor.TaxID = taxId;

                invoice = new InvoiceDto()
                {
                    Header = new InvoiceHeaderDto
                    {
                        Inty = factor.Type,
                        Inp = factor.Pattern,
                        Inno = internalNumber.ToString("X").PadLeft(10, '0'),
                        Ins = factor.Subject,
                        Tins = seller.NationalID,
                        Indatim = t,
                        Indati2m = null,
                        Taxid = taxId,
                        Tob = customer.Type,
                        Tinb = customer.NationalID,
                        Sbc = null,
                        Bpc = customer.Type == 1 ? customer.PostalCode : null,
                        Bbc = null,
                        Tprdis = factor.TotalAmountBeforeDiscount,
                        Tdis = factor.TotalDiscount,
                        Tadis = factor.TotalAmountAfterDiscount,
                        Todam = 0,
                        Tbill = factor.TotalAmount,
                        Setm = factor.PaymentType,
                        Cap = null,
                        Insp = null,
                        Tvam = factor.TotalTaxAmount,
                        Tvop = factor.TotalTaxShare,
                        Tax17 = 0,
                        Irtaxid = null,
                        Bid = customer.NationalID
                    },
                    Body = new List<InvoiceBodyDto>(),
                    Payments = new List<PaymentDto>()
                };

                // One body row per detail, in list order. An empty details list gives an invoice
                // with no rows.
                foreach (FactorDetail_Tbl detail in details)
                {
                    var add = new InvoiceBodyDto()
                    {
                        Vop = detail.TaxVop,
                        Vam = detail.TaxRate,
                        Sstid = detail.GoodsUniqueID,
                        Sstt = detail.GoodsName,
                        Am = detail.GoodsCount,
                        Mu = detail.GoodsUnitCode,
                        Fee = detail.GoodsPrice,
                        Prdis = detail.Fee,
                        Dis = detail.DiscountAmount,
                        Adis = detail.FeeDiscount,
                        Vra = detail.GoodsValueRate,
                        Tsstam = detail.NetFee
                    };

                    invoice.Body.Add(add);
                }

                {
                    // A single payment covering the whole factor.TotalAmount, dated at the invoice
                    // time t.
                    var add = new PaymentDto()
                    {
                        Pid = null,
                        Pv = factor.TotalAmount,
                        Pmt = 3,
                        Pdt = t,
                        Pcn = null,
                        Iinn = null,
                        Acn = null,
                        Trmn = null,
                        Trn = null
                    };

                    invoice.Payments.Add(add);
                }
            }
            else if (factor.Subject == (int)FactorSubjectEnum.Correction) // فروش عمده به مشترک فاقد کد اقتصادی
            {
                // Buyer identity (Tob, Tinb, Bid) and invoice type and pattern are sent as null.
                // Amounts and the payment are built as in the Subject 1 branch.
                invoice = new InvoiceDto()
                {
                    Header = new InvoiceHeaderDto
                    {
                        Inty = null,
                        Inp = null,
                        Inno = internalNumber.ToString("X").PadLeft(10, '0'),
                        Ins = factor.Subject,
                        Tins = seller.NationalID,
                        Indatim = t,
                        Indati2m = null,
                        Taxid = taxId,
                        Tob = null,
                        Tinb = null,
                        Sbc = null,
                        Bpc = customer.Type == 1 ? customer.PostalCode : null,
                        Bbc = null,
                        Tprdis = factor.TotalAmountBeforeDiscount,
                        Tdis = factor.TotalDiscount,
                        Tadis = factor.TotalAmountAfterDiscount,
                        Todam = 0,
                        Tbill = factor.TotalAmount,
                        Setm = factor.PaymentType,
                        Cap = null,
                        Insp = null,
                        Tvam = factor.TotalTaxAmount,
                        Tvop = factor.TotalTaxShare,
                        Tax17 = 0,
                        Irtaxid = factor.TaxID,
                        Bid = null
                    },
                    Body = new List<InvoiceBodyDto>(),
                    Payments = new List<PaymentDto>()
                };

                foreach (FactorDetail_Tbl detail in details)
                {
                    var add = new InvoiceBodyDto()
                    {
                        Vop = detail.TaxVop,
                        Vam = detail.TaxRate,
                        Sstid = detail.GoodsUniqueID,
                        Sstt = detail.GoodsName,
                        Am = detail.GoodsCount,
                        Mu = detail.GoodsUnitCode,
                        Fee = detail.GoodsPrice,
                        Prdis = detail.Fee,
                        Dis = detail.DiscountAmount,
                        Adis = detail.FeeDiscount,
                        Vra = detail.GoodsValueRate,
                        Tsstam = detail.NetFee
                    };

                    invoice.Body.Add(add);
                }

                {
                    var add = new PaymentDto()
                    {
                        Pid = null,
                        Pv = factor.TotalAmount,
                        Pmt = 3,
                        Pdt = t,
                        Pcn = null,
                        Iinn = null,
                        Acn = null,
                        Trmn = null,
                        Trn = null
                    };

                    invoice.Payments.Add(add);
                }
            }
            else if (factor.Subject == (int)FactorSubjectEnum.Deportation) // سند مالی پایان دوره
            {
                // Only the subject, seller ID, time, new tax ID and the factor's stored TaxID (as
                // Irtaxid) are sent. All amounts, Body and Payments are null.
                invoice = new InvoiceDto
                {
                    Header = new InvoiceHeaderDto
                    {
                        Inty = null,
                        Inp = null,
                        Inno = null,
                        Ins = factor.Subject,
                        Tins = seller.NationalID,
                        Indatim = t,
                        Indati2m = null,
                        Taxid = taxId,
                        Tob = null,
                        Tinb = null,
                        Sbc = null,
                        Bpc = null,
                        Bbc = null,
                        Tprdis = null,
                        Tdis = null,
                        Tadis = null,
                        Todam = null,
                        Tbill = null,
                        Setm = null,
                        Cap = null,
                        Insp = null,
                        Tvam = null,
                        Tvop = null,
                        Tax17 = null,
                        Irtaxid = factor.TaxID,
                        Bid = null
                    },
                    Body = null,
                    Payments = null
                };
            }

            invoices.Add(invoice);

            // A new token is fetched right before sending, after all the building work is done.
            GetToken();
            var result = TaxApiService.Instance.TaxApis.SendInvoices(invoices);
            Thread.CurrentThread.CurrentCulture = currentCulture;
            return result;
        }

        #endregion API Cals
    }
}
