using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using ZenviNix.Core.IO;

namespace ZenviNix.FileFormat.Office
{
    public static class MhtmlUtils
    {

        public static void RepairFile(string mhtmlFileName)
        {
            var fileLines = FileSystem.ReadAllLines(mhtmlFileName);
            fileLines = RepairLines(fileLines);
            FileSystem.WriteAllLines(mhtmlFileName, fileLines);
        }

        public static string[] RepairLines(string[] mhtmlLines)
        {
            var headerEndIndex = 0;
            var contentType = GetSetting(mhtmlLines, "Content-Type:", headerEndIndex);
            if (!contentType.StartsWith("multipart", StringComparison.OrdinalIgnoreCase))
            {
                return mhtmlLines;
            }

            var boundaryIndex = contentType.IndexOf("boundary=\"", StringComparison.OrdinalIgnoreCase);
            if (boundaryIndex < 0)
            {
                return mhtmlLines;
            }

            var boundary = "--" + contentType.Substring(boundaryIndex + 10).TrimEnd('\"');

            var startIndex = FindLine(mhtmlLines, boundary, headerEndIndex + 1);
            int endIndex;

            while ((endIndex = FindLine(mhtmlLines, boundary, startIndex + 1)) >= 0)
            {
                var partStartIndex = startIndex;

                startIndex = endIndex;

                var partContentType = GetSetting(mhtmlLines, "Content-Type:", partStartIndex, endIndex);
                bool isHtml = partContentType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase);
                bool isQuotedPrintable = GetSetting(mhtmlLines, "Content-Transfer-Encoding:", partStartIndex, endIndex).StartsWith("quoted-printable", StringComparison.OrdinalIgnoreCase);
                bool isBase64Encoded = GetSetting(mhtmlLines, "Content-Transfer-Encoding:", partStartIndex, endIndex).StartsWith("base64", StringComparison.OrdinalIgnoreCase);

                if (isHtml)
                {
                    //nextline isn't lined up with header, so skip
                    partStartIndex++;

                    for (var tempIndex = partStartIndex; tempIndex < endIndex; tempIndex++)
                    {
                        if (string.IsNullOrWhiteSpace(mhtmlLines[tempIndex]))
                        {
                            partStartIndex = tempIndex;
                            break;
                        }
                    }

                    //The first line isn't being blanked out in some cases, so keep looping one more
                    for (var tempIndex = partStartIndex; tempIndex < endIndex; tempIndex++)
                    {
                        if (!string.IsNullOrWhiteSpace(mhtmlLines[tempIndex]))
                        {
                            partStartIndex = tempIndex;
                            break;
                        }
                    }

                    if (isQuotedPrintable)
                    {
                        //Join all lines together
                        var sb = new StringBuilder();
                        for (var tempIndex = partStartIndex; tempIndex < endIndex; tempIndex++)
                        {
                            //Check for soft returns at the end of the line

                            //http://cr.openjdk.java.net/~alanb/quoted-printable.html
                            //4. Soft Line Breaks
                            //The Quoted-Printable encoding REQUIRES that encoded lines be no
                            //more than 76 characters long.If longer lines are to be encoded
                            //with the Quoted-Printable encoding, "soft" line breaks must be
                            //used.An equal sign as the last character on a encoded line
                            //indicates such a non-significant("soft") line break in the
                            //encoded text.

                            if (mhtmlLines[tempIndex].EndsWith("="))
                            {
                                sb.Append(mhtmlLines[tempIndex].Substring(0, mhtmlLines[tempIndex].Length - 1));
                            }
                            else
                            {
                                sb.Append(mhtmlLines[tempIndex]);
                                sb.Append(" ");
                            }
                        }

                        var encodedHtml = sb.ToString();

                        // run to fix issue with sending attached email
                        encodedHtml = RemoveHrefUrls(encodedHtml, true);

                        encodedHtml = ValidateHttpImages(encodedHtml);

                        mhtmlLines[partStartIndex] = encodedHtml;
                    }
                    else if (isBase64Encoded)
                    {
                        var linesToCombine = mhtmlLines.Skip(partStartIndex).Take(endIndex - partStartIndex);
                        var encodedLine = string.Join("", linesToCombine);

                        //convert from base64 to text in the part's charset
                        var charset = Regex.Match(partContentType, "charset=\"?([^\";]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                        var encoding = charset == "" ? Encoding.UTF8 : Encoding.GetEncoding(charset);
                        var bytes = Convert.FromBase64String(encodedLine);
                        var encodedHtml = encoding.GetString(bytes);

                        //remove cr and lf - this is just to get correct line count
                        //They will be added back when binding to browser
                        encodedHtml = encodedHtml.Replace("\r", "").Replace("\n", "");

                        // run to fix issue with sending attached email
                        encodedHtml = RemoveHrefUrls(encodedHtml);

                        //convert back to base64
                        bytes = encoding.GetBytes(encodedHtml);
                        encodedHtml = Convert.ToBase64String(bytes);

                        //add the html back into the file lines
                        mhtmlLines[partStartIndex] = encodedHtml;
                    }

                    //remove the rest of the lines - They were causing tons of blank lines to be displayed in browser
                    mhtmlLines = RemoveLines(mhtmlLines, partStartIndex + 1, endIndex);
                    break;
                }
            }

            return mhtmlLines;
        }

        public static string RemoveHrefUrls(string html, bool mimeEncoded = false)
        {
            string encodedEqual = mimeEncoded ? "=3D" : "=";

            string hrefPattern = "(\\shref" + encodedEqual + "\")(.*?)(\")";

            var matches = Regex.Matches(html, hrefPattern, RegexOptions.IgnoreCase);

            char[] tagChars = new char[] { '<', '>' };

            for (int x = matches.Count - 1; x >= 0; x--)
            {
                var match = matches[x];
                var index = html.LastIndexOfAny(tagChars, match.Index);

                //URL is inside an A tag - and is not correctly formatted with Url encoding. Outlook doesn't
                //Have any issues, but javascript in the browser doesn't handle it correctly, so remove it
                if (index >= 0 && html[index] == '<')
                {
                    index = html.IndexOfAny(tagChars, match.Index + match.Length);
                    if (index >= 0 && html[index] == '>')
                    {
                        html = html.Remove(match.Groups[2].Index, match.Groups[2].Length);
                    }
                }
            }

            return html;
        }

        /// <summary>
        /// Remove lines between the specified <paramref name="replaceIndex"/> and <paramref name="endIndex"/> - the line at endIndex stays the same.
        /// </summary>
        /// <param name="array">The array to remove the lines from</param>
        /// <param name="replaceIndex">The index to remove the lines on and after</param>
        /// <param name="endIndex">The line at this index is not removed</param>
        /// <returns></returns>
        private static string[] RemoveLines(string[] array, int replaceIndex, int endIndex)
        {
            string[] result = new string[(replaceIndex) + (array.Length - endIndex)];
            Array.Copy(array, 0, result, 0, replaceIndex);
            Array.Copy(array, endIndex, result, replaceIndex, array.Length - endIndex);

            return result;
        }

        /// <summary>
        /// The setting is looked for from <paramref name="startIndex"/> up to, not including,
        /// <paramref name="endIndex"/>, or to the last line when endIndex is negative.
        /// </summary>
        private static string GetSetting(string[] lines, string key, int startIndex, int endIndex = -1)
        {
            while (startIndex >= 0)
            {
                startIndex = FindLine(lines, key, startIndex, endIndex);
                if (startIndex < 0)
                {
                    break;
                }

                return lines[startIndex].Substring(key.Length).Trim();
            }

            return string.Empty;
        }

        private static int FindLine(string[] lines, string key, int startIndex, int endIndex = -1)
        {
            for (int tempIndex = startIndex; tempIndex < (endIndex < 0 ? lines.Length : endIndex); tempIndex++)
            {
                if (lines[tempIndex].StartsWith(key, StringComparison.OrdinalIgnoreCase))
                {
                    return tempIndex;
                }
            }

            return -1;
        }

        private static Regex _HttpImageRegex;

        private const string _HttpImagePattern = @"(?i)<img.*?src=3D\""(?=\s*http.*)(?<url>.*?)\"".*?>";

        private static string ValidateHttpImages(string html)
        {
            if (_HttpImageRegex == null)
            {
                _HttpImageRegex = new Regex(_HttpImagePattern, RegexOptions.Compiled);
            }

            var httpImageUrls = new System.Collections.Generic.List<string>();

            var matches = _HttpImageRegex.Matches(html);

            foreach (Match match in matches)
            {
                if (!string.IsNullOrWhiteSpace(match.Groups["url"].Value))
                {
                    if (!httpImageUrls.Contains(match.Groups["url"].Value))
                    {
                        httpImageUrls.Add(match.Groups["url"].Value);
                    }
                }
            }

            if (httpImageUrls.Any())
            {
                int maximumRequests = 10;
                int index = 0;

                while (index < httpImageUrls.Count)
                {
                    var tasks = new System.Collections.Generic.List<Task<HttpImageContentResult>>();

                    httpImageUrls.Skip(index).Take(maximumRequests).ToList().ForEach(url =>
                    {
                        tasks.Add(HttpImageContentHasLengthAsync(new HttpImageContentResult { Url = url }));
                    });

                    var taskArray = tasks.ToArray();

                    Task.WaitAll(taskArray);

                    foreach (var task in tasks)
                    {
                        if (!task.Result.Exists)
                        {
                            html = html.Replace(task.Result.Url, string.Empty);
                        }
                    }

                    index += maximumRequests;
                }
            }

            return html;
        }

        private static async Task<HttpImageContentResult> HttpImageContentHasLengthAsync(HttpImageContentResult httpContentResult)
        {
            return await Task.Run(() => HttpImageContentHasLength(httpContentResult)).ConfigureAwait(false);
        }

        private static HttpImageContentResult HttpImageContentHasLength(HttpImageContentResult httpContentResult)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(httpContentResult.Url);
                request.Timeout = 5000;
                request.Method = "HEAD";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 9.0; Windows NT 6.1)";

                using (var data = new HttpImageRequestData(request))
                {
                    request.BeginGetResponse(new AsyncCallback(HttpImageContentHasLengthCallback), data);

                    var got = data.Wait(request.Timeout + 500);
                    if (!got)
                    {
                        request.Abort();
                    }

                    httpContentResult.Exists = data.ImageExists;
                }
            }
            catch (UriFormatException)
            {
                httpContentResult.Exists = false;
            }
            catch (NotSupportedException)
            {
                httpContentResult.Exists = false;
            }

            return httpContentResult;
        }

        private static void HttpImageContentHasLengthCallback(IAsyncResult asyncResult)
        {
            var data = (HttpImageRequestData)asyncResult.AsyncState;

            try
            {
                using (var response = data.Request.EndGetResponse(asyncResult))
                {
                    if (long.TryParse(response.Headers.Get("Content-Length"), out long length) &&
                        response.Headers.Get("Content-Type")?.IndexOf("image", StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        data.ImageExists = length > 0;
                    }

                    response.Close();
                }
            }
            catch (WebException)
            {
            }

            data.Done();
        }

        /// <summary>
        /// A helper class to store the http image url and exists results.
        /// </summary>
        private class HttpImageContentResult
        {
            public bool Exists { get; set; }
            public string Url { get; set; }
        }

        private class HttpImageRequestData : IDisposable
        {
            private ManualResetEvent _AllDone;
            private bool disposedValue;

            public HttpImageRequestData(WebRequest request)
            {
                Request = request;
                _AllDone = new ManualResetEvent(false);
            }

            public bool ImageExists { get; set; }

            public WebRequest Request { get; set; }

            /// <summary>
            /// An aborted request may call back after the waiter has disposed this, so the signal
            /// is only given while the event is still there.
            /// </summary>
            public void Done()
            {
                lock (this)
                {
                    if (!disposedValue)
                    {
                        _AllDone.Set();
                    }
                }
            }

            public bool Wait(int maximumMillisecondsToWait)
            {
                return _AllDone.WaitOne(TimeSpan.FromMilliseconds(maximumMillisecondsToWait));
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        _AllDone.Dispose();
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                lock (this)
                {
                    Dispose(true);
                }
            }
        }
    }
}
