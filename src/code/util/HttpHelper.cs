/*
 * Sends HTTP requests and returns the response body as a string, with no state shared between
 * methods. getHttpRespone and postHttpRequest use WebClient for a plain GET and a form-encoded
 * POST. postFile, Upload_Request and UploadFileEx each build a multipart/form-data body by hand
 * around a boundary made from the current tick count in hex: postFile first assembles the whole
 * body in memory through GetPostStream, while the other two write the file straight into the
 * request stream. The three multipart methods differ in field name, content type and where extra
 * parameters go.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Collections.Specialized;

namespace TorneBex.DJTool.code.util
{
    public class HttpHelper
    {
        //上传文件
        public string postFile(string url, string filepath, NameValueCollection formData)
        {
            // The boundary only has to be absent from the body; with Ticks of 255 it would end in
            // "ff", and each call gets a fresh one.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            WebRequest webrequest = WebRequest.Create(url);
            webrequest.Method = "POST";
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;
            Stream stream = GetPostStream(filepath, formData, boundary);
            // Content-Length is taken from the assembled body and set before GetRequestStream
            // opens the request; the 1,200,000 ms timeout is twenty minutes.
            webrequest.ContentLength = stream.Length;
            webrequest.Timeout = 1200000;
            Stream requestStream = webrequest.GetRequestStream();
            // GetPostStream leaves the position at the end of what it wrote, so without this
            // rewind the copy loop would read nothing and send an empty body.
            stream.Position = 0L;
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
            }
            stream.Close();
            requestStream.Close();
            StreamReader streamReader = new StreamReader(webrequest.GetResponse().GetResponseStream());
            String resultHtml = streamReader.ReadToEnd();
            // Closing the response frees its connection for the next file of the paper.
            streamReader.Close();
            return resultHtml;

        }

        private static Stream GetPostStream(string filePath, NameValueCollection formData, string boundary)
        {
            Stream memStream = new MemoryStream();

            // Each plain field becomes its own part: boundary line, disposition with the key, a
            // blank line, then the value. Environment.NewLine supplies the line breaks, so their
            // bytes depend on the platform.
            string formitemTemplate =   "--" + boundary + Environment.NewLine +
                                        "Content-Disposition: form-data; name=\"{0}\";" + Environment.NewLine + Environment.NewLine +
                                        "{1}" + Environment.NewLine;

            // With an empty collection this writes nothing and the body holds only the file part.
            foreach (string key in formData.Keys)
            {
                var formitem = string.Format(formitemTemplate, key, formData[key]);
                var formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                memStream.Write(formitembytes, 0, formitembytes.Length);
            }


            FileInfo info = new FileInfo(filePath);
            string formTemplate = "--" + boundary + Environment.NewLine +
                                  "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + Environment.NewLine +
                                  "Content-Type:application/octet-stream" + Environment.NewLine +
                                  Environment.NewLine;

            // The part is always named "file" and its filename is the full local path, not just
            // the file name.
            string formItem = string.Format(formTemplate, "file", info.FullName);
            byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
            memStream.Write(formItemBytes, 0, formItemBytes.Length);


            // The whole file is copied into the memory stream, so memory use grows with the file
            // size.
            FileStream fileStream = info.OpenRead();
            byte[] fileBytes = new byte[1024];
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(fileBytes, 0, fileBytes.Length)) != 0)
            {
                memStream.Write(fileBytes, 0, bytesRead);
            }
            fileStream.Close();

            // The leading newline ends the file data and the trailing "--" marks the last
            // boundary.
            var endbytes = System.Text.Encoding.UTF8.GetBytes(Environment.NewLine + "--" + boundary + "--" + Environment.NewLine);
            memStream.Write(endbytes, 0, endbytes.Length);

            return memStream;
        }

        public string getHttpRespone(string url)
        {
            WebClient wc = new WebClient();
            // The body is decoded as UTF-8 whatever charset the server declares.
            byte[] buffer = wc.DownloadData(url); //从指定网站下载数据
            string pagehtml = System.Text.Encoding.UTF8.GetString(buffer);
            wc.Dispose();
            return pagehtml;
        }
        /// <summary>
        /// 模拟http请求
        /// </summary>
        /// <param name="url">http地址</param>
        /// <param name="formData">http参数</param>
        /// <returns>http响应结果</returns>
        public string postHttpRequest(string url, NameValueCollection formData)
        {
            //构造http请求的对象  
            WebClient wc = new WebClient();

            // UploadValues sends the collection as an application/x-www-form-urlencoded body.
            byte[] responseData = wc.UploadValues(url, "POST", formData);//post

            string result = System.Text.Encoding.UTF8.GetString(responseData);
            wc.Dispose();
            return result;
        }

        /// <summary>
        /// 上传文件带更多的参数到服务器
        /// </summary>
        /// <param name="address">上传地址</param>
        /// <param name="fileNamePath">文件存储路径</param>
        /// <param name="saveName">文件名</param>
        /// <returns></returns>
        public string Upload_Request(string address, string fileNamePath, string saveName, NameValueCollection formData)
        {

            FileStream fs = new FileStream(fileNamePath, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            //时间分隔符
            string strBoundary = "----------" + DateTime.Now.Ticks.ToString("x");
            //定义尾部数据分隔线
            byte[] endBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + strBoundary + "--\r\n");

            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(strBoundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            // The file part is always named "imgzip" and labelled as a zip archive, whatever the
            // file holds; saveName only fills the filename attribute.
            sb.Append("imgzip");
            sb.Append("\"; filename=\"");
            sb.Append(saveName);
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append("application/x-zip-compressed");
            sb.Append("\r\n");
            sb.Append("\r\n");

            string strPostHeader = sb.ToString();
            byte[] postHeaderBytes = System.Text.Encoding.UTF8.GetBytes(strPostHeader);


            //根据uri创建HttpWebRequest对象  
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(new Uri(address));
            httpReq.Method = "POST";
            //对发送的数据不使用缓存  
            httpReq.AllowWriteStreamBuffering = false;

            //设置获得响应的超时时间（300秒）  
            httpReq.Timeout = 300000;
            httpReq.ContentType = "multipart/form-data; boundary=" + strBoundary;
            // Worked example: a 10,000-byte file, a 150-byte part header and a 40-byte closing
            // line give 10,190 here; one form field of 90 bytes raises it to 10,280 in the loop
            // below.
            long length = r.BaseStream.Length + postHeaderBytes.Length + endBytes.Length;//需要上传的文件大小

            Stream ms = new MemoryStream();//将数据写到另一个流

            // Each field ends with a newline, so the next part's "--" starts a line of its own.
            string formTemplate =   "--" + strBoundary + Environment.NewLine +
                                    "Content-Disposition: form-data; name=\"{0}\";" + Environment.NewLine +
                                    Environment.NewLine +
                                    "{1}" + Environment.NewLine;
            foreach (string key in formData.Keys)
            {
                var itembytes = System.Text.Encoding.UTF8.GetBytes(string.Format(formTemplate, key, formData[key]));
                ms.Write(itembytes, 0, itembytes.Length);
                length += itembytes.Length;
            }
            httpReq.ContentLength = length;

            try
            {
                int size = 4096;
                byte[] buffer = new byte[size];
                // The first chunk is read before the request stream opens; the loop below sends it
                // first, and an empty file leaves bytesRead at 0 so only header and tail are sent.
                int bytesRead = r.Read(buffer, 0, size);

                Stream postStream = httpReq.GetRequestStream();

                //发送请求头部消息  
                //write()和read()带缓冲的。read以字节为单位处理 可替换readBytes()  
                //先写入普通表单数据
                int formBytesRead = 0;
                byte[] formBuffer = new byte[size];
                // The memory stream was left at its end by the field writes and must be rewound
                // before it is copied.
                ms.Position = 0L;
                // Form fields go out before the file part, so the server sees them first.
                while ((formBytesRead = ms.Read(formBuffer, 0, formBuffer.Length)) != 0)
                {
                    postStream.Write(formBuffer, 0, formBytesRead);
                }

                //将分隔符写入流数据  
                postStream.Write(postHeaderBytes, 0, postHeaderBytes.Length);

                //分散发送文件  
                while (bytesRead > 0)
                {
                    postStream.Write(buffer, 0, bytesRead);
                    bytesRead = r.Read(buffer, 0, size);

                }
                //发送请求尾部数据  
                postStream.Write(endBytes, 0, endBytes.Length);
                postStream.Close();
                StreamReader sr = new StreamReader(httpReq.GetResponse().GetResponseStream());
                string returnHtml = sr.ReadToEnd();
                sr.Close();
                return returnHtml;

            }
            catch
            {
                // Any failure, from opening the request to reading the response, comes back as an
                // empty string rather than an exception.
                return "";
            }
            finally
            {
                fs.Close();
                r.Close();
            }
        }



        public string UploadFileEx(string url, string uploadfile, string fileFormName, string contenttype, NameValueCollection querystring, CookieContainer cookies)
        {
            // A null or empty field name falls back to "imgzip" and an empty content type to
            // application/octet-stream.
            if (fileFormName == null ||
                fileFormName.Length == 0)
            {
                fileFormName = "imgzip";
            }

            if (contenttype == null ||
                contenttype.Length == 0)
            {
                contenttype = "application/octet-stream";
            }



            // Keys and values are URL-encoded and leave a trailing "&"; with no query string the
            // URL simply ends in "?".
            string postdata = "?";
            if (querystring != null)
            {
                foreach (string key in querystring.Keys)
                {
                    // Example: key "a" with value "x y" appends "a=x%20y&", giving "?a=x%20y&"
                    // when it is the only pair.
                    postdata += Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(querystring.Get(key)) + "&";
                }
            }

            var uri = new Uri(url + postdata);

            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");

            //创建请求对象
            var httpReq = (HttpWebRequest)WebRequest.Create(uri);
            //附带Cookie容器
            httpReq.CookieContainer = cookies;

            httpReq.ContentType = "multipart/form-data; boundary=" + boundary;
            httpReq.Method = "POST";

            //请求流
            var sb = new System.Text.StringBuilder();
            //文件开始
            sb.Append("--");
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append(fileFormName);
            sb.Append("\"; filename=\"");
            // Only the file's name, without its folder, is sent as filename.
            sb.Append(Path.GetFileName(uploadfile));
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append(contenttype);
            sb.Append("\r\n");
            sb.Append("\r\n");
            string header = sb.ToString();
            var headerbytes = System.Text.Encoding.UTF8.GetBytes(header);

            var footerboundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

            var fs = new FileStream(uploadfile, FileMode.Open, FileAccess.Read);

            //发出请求的长度
            //头的长度 + 文件长度+尾长度
            long postlength = headerbytes.Length + fs.Length + footerboundarybytes.Length;
            // The length is header plus file plus closing line; with no extra parts these are
            // exactly the bytes written below.
            httpReq.ContentLength = postlength;
            Stream requestStream = httpReq.GetRequestStream();

            requestStream.Write(headerbytes, 0, headerbytes.Length);



            //文件总长度
            long length = fs.Length;
            // The buffer never exceeds 4096 bytes and shrinks to the file length for smaller
            // files: a 1,000-byte file is read in one 1,000-byte chunk, and an empty file gives a
            // zero-length buffer so the loop ends at once and only header and footer are sent.
            int size = (int)Math.Min(4096, length);
            //分配内存大小
            var buffer = new byte[size];

            //实际读取大小
            int bytesRead = 0;

            while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
            }
            fs.Close();
            requestStream.Write(footerboundarybytes, 0, footerboundarybytes.Length);

            // The footer has been written, so the body is complete before the response is
            // requested; the reader and response are both closed after reading.
            var response = httpReq.GetResponse();
            var s = response.GetResponseStream();
            var sr = new StreamReader(s);

            //读取所有

            string returnHtml = sr.ReadToEnd();
            sr.Close();
            response.Close();

            //返回服务器发来的流
            return returnHtml;

        }
    }
}
