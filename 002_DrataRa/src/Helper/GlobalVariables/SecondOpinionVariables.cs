/*
 * Static state that caches Second Opinion service checks. CheckSecondOpinionAccountStatus queries
 * the service and stamps the date only on a fully successful reply, so after success it makes no
 * further query that day. IsSOExpiring then measures from the cached dates.
 */
using SyviVia;
using SyviVia.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.Services.Activation;
using DrataRa.Services.SecondOpinion;

namespace DrataRa.Helper.GlobalVariables
{
    public static class SecondOpinionVariables
    {
        /// <summary>
        /// Last date of check of availability of Second Opinion service
        /// </summary>
        public static DateTime? SecondOpinionCheckDate { get; set; } = null;

        /// <summary>
        /// Second Opinion service expiring date
        /// </summary>
        public static DateTime? SecondOpinionExpiringDate { get; set; } = null;

        public static AvailableLicensesResponse SoAvailable { get; set; }

        public static DateTime? SoExpiringDate { get; set; }

        /// <summary>
        /// Connection status with Second Opinion Services
        /// </summary>
        public static SecondOpinionConnectionStatus SoConnectionStatus { get; set; }

        /// <summary>
        /// Second Opinion Services availability 
        /// </summary>
        public static bool IsSecondOpinionAvailable { get; set; }

        internal static async Task CheckSecondOpinionAccountStatus()
        {
            // Skips when the last successful check is today or later; a null date or an earlier
            // day triggers a new query.
            if (SecondOpinionCheckDate != null && !(SecondOpinionCheckDate < DateTime.Today))
            {
                return;
            }
            // The raw reply fields below are stored on every query, even when the conditions that
            // follow fail.
            var response = await DrataRaDependencyInjector.Instance.Resolve<ISecondOpinionService>().IsAvailable();
            SoAvailable = response.response;
            SoConnectionStatus = response.connectionStatus;
            SoExpiringDate = response.activationDate;

            // A null SoExpiringDate makes the >= comparison false. Only a complete success stamps
            // today's date, so a failure is retried on the next call. This method never sets
            // IsSecondOpinionAvailable back to false.
            if (SoAvailable == AvailableLicensesResponse.OK
                && SoConnectionStatus == SecondOpinionConnectionStatus.ConnectionOK
                && SoExpiringDate >= DateTime.Today)
            {
                SecondOpinionCheckDate = DateTime.Today;
                SecondOpinionExpiringDate = SoExpiringDate;
                IsSecondOpinionAvailable = true;
            }
        }

        internal static bool IsSOExpiring()
        {
            if (SecondOpinionExpiringDate != null && SecondOpinionCheckDate != null)
            {
                // The span is cast to whole days, truncated toward zero. Range(0, 30) covers 0 to
                // 29, so an expiry 29 days after the check counts as expiring, 30 days does not,
                // and an expiry before the check (negative) does not.
                int delay = (int)(SecondOpinionExpiringDate.Value - SecondOpinionCheckDate.Value).TotalDays;

                if (Enumerable.Range(0, 30).Contains(delay))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
