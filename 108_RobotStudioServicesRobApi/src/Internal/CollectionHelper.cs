/*
 * Fetches a controller list page by page. Each request's arguments come from argFunc with the
 * current start number; the reply is cut at its first NUL, trimmed and passed to unpacker. The
 * returned Mark becomes the next start number until More is false, and all pages are returned as
 * one array.
 */
using RobotStudio.Services.RobApi.RobApi1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    internal static class CollectionHelper<T> 
    {
        internal static async Task<T[]> GetItems(RobControllerConnectionRobApi1 conn, string cmd,
            string url, string prop, uint startNo, Func<uint, string> argFunc, Func<string, EnumResult<T>> unpacker,
            params RobHResult[] nonThrowingHResults)
        {
            var allItems = new List<T>();

            var currentNo = startNo;

            while (true)
            {
                var args = argFunc(currentNo);

                var result = await conn.TrySendCommand(cmd, url, prop, args).ConfigureAwait(false);

                // A status listed in nonThrowingHResults ends paging quietly, whatever its sign,
                // and returns what was gathered so far. Any other negative status throws
                // RobApiException.
                var diagVerifyInstanceLimitReached = nonThrowingHResults != null && nonThrowingHResults.Contains((RobHResult)(uint)result.Status);

                if (result.Status < 0 && !diagVerifyInstanceLimitReached)
                {
                    // The message reports the first start number, not the page that failed.
                    var messageString = $"Url:{url}  Cmd:{cmd}  Prop:{prop}  StartNo:{startNo}";
                    throw new RobApiException(status: result.Status, data: result.Data, message: messageString);
                }

                if (diagVerifyInstanceLimitReached)
                {
                    break;
                }

                var data = result.Data;

                try
                {
                    var indexOf0 = data.IndexOf('\0');
                    var trimmedResult = (indexOf0 == -1 ? data : data.Substring(0, indexOf0)).Trim();

                    var enumResult = unpacker(trimmedResult);
                    allItems.AddRange(enumResult.Items);

                    currentNo = enumResult.Mark;

                    if (!enumResult.More)
                    {
                        break;
                    }
                }
                catch(Exception ex)
                {
                    var messageString = $"Url:{url}  Cmd:{cmd}  Prop:{prop}  StartNo:{startNo}";
                    // Attaches the raw reply and the call details to the exception, then rethrows
                    // it with its stack intact.
                    ex.Data?.Add("UnPacker-Data", data ?? "");
                    ex.Data?.Add("UnPacker-CallInfo", messageString);
                    throw;
                }
            }

            return allItems.ToArray();
        }
    }

    /// <summary>
    /// One page of results: the Items found, the Mark to use as the next start number, and More,
    /// which says whether to request again.
    /// </summary>
    internal class EnumResult<T>
    {
        public T[] Items;
        public uint Mark;
        public bool More;
    }
}
