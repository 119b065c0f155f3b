using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace SolriVia.business
{
    internal class HttpApiClient
    {
        public async void Post(object sender, EventArgs e)
        {
            try
            {
                // JSON INPUT
                List<Dictionary<string, object>> postValueList;

                // CreatePostData
                if (Constants.SendData.Count == 1)
                    postValueList = CreateFirstData();
                else
                    postValueList = CreatePostdata();

                // 送信データにした行を消す（送信を待つ間に記録した行は次の送信に残す）
                Constants.SendData.Clear();

                int chunkSize = 100;

                var batches = postValueList
                    .Select((v, i) => new { v, i })
                    .GroupBy(x => x.i / chunkSize)
                    .Select(g => g.Select(x => x.v));

                foreach (var chunk in batches)
                {
                    HttpClient httpClient = new HttpClient();
                    string jsonPostData = CreateJson(chunk.ToList());
                    try
                    {
                        // JSONデータの作成
                        StringContent content = new StringContent(jsonPostData, Encoding.UTF8, "application/json");
                        // ヘッダー追加
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);
                        // Post送信
                        HttpResponseMessage response = await httpClient.PostAsync(Properties.Settings.Default.PostURL, content);

                        content.Dispose();

                        // error if the status code is anything but 200
                        if (!response.IsSuccessStatusCode)
                        {
                            Constants.logger.Error(response.StatusCode.ToString());
                            Constants.logger.Error(response.Content.ReadAsStringAsync().Result);

                            response.Dispose();

                            throw new HttpRequestException();
                        }

                        var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync());
                        var dateChange = result.ContainsKey("datechange") ? result["datechange"].ToString() : "";

                        response.Dispose();

                        if (!dateChange.Equals(string.Empty))
                        {
                            Properties.Settings.Default.DateChange = dateChange;
                            Properties.Settings.Default.Save();
                        }

                        // LOG
                        PostLogWrite.WriteLog(jsonPostData);
                    }
                    catch (HttpRequestException ex)
                    {
                        string exceptionMessage = "Post HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                        Constants.logger.Error(exceptionMessage);

                        ErrorFileWrite.CreateErrorLog(jsonPostData);
                    }
                    catch (Exception ex)
                    {
                        string exceptionMessage = "Post Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                        Constants.logger.Error(exceptionMessage);

                        ErrorFileWrite.CreateErrorLog(jsonPostData);
                    }
                    finally
                    {
                        httpClient.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "Post HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
        }

        // ログ送信
        public void SessionEndPost(object sender, EventArgs e)
        {
            // JSON INPUT
            List<Dictionary<string, object>> postValueList = CreatePostdata();

            int chunkSize = 100;
            var batches = postValueList
                .Select((v, i) => new { v, i })
                .GroupBy(x => x.i / chunkSize)
                .Select(g => g.Select(x => x.v));

            //Post
            using (HttpClient httpClient = new HttpClient())
            {
                foreach (var chunk in batches)
                {
                    string jsonPostData = CreateJson(chunk.ToList());
                    try
                    {
                        //JSONデータの作成
                        StringContent content = new StringContent(jsonPostData, Encoding.UTF8, "application/json");
                        Constants.logger.Info(jsonPostData);
                        //ヘッダー追加
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);
                        //Post送信
                        HttpResponseMessage response = httpClient.PostAsync(Properties.Settings.Default.PostURL, content).GetAwaiter().GetResult();

                        content.Dispose();

                        //200以外はエラー
                        if (!response.IsSuccessStatusCode)
                        {
                            Constants.logger.Error(response.StatusCode.ToString());
                            Constants.logger.Error(response.Content.ReadAsStringAsync().Result);

                            response.Dispose();

                            throw new HttpRequestException();
                        }

                        PostLogWrite.WriteLog(jsonPostData);
                    }
                    catch (HttpRequestException ex)
                    {
                        string exceptionMessage = "SessionEndPost HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                        Constants.logger.Error(exceptionMessage);
                        ErrorFileWrite.CreateErrorLog(jsonPostData);
                    }
                    catch (Exception ex)
                    {
                        string exceptionMessage = "SessionEndPost Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                        Constants.logger.Error(exceptionMessage);
                        ErrorFileWrite.CreateErrorLog(jsonPostData);
                    }
                    finally
                    {
                        Constants.SendData.Clear();
                    }
                }
            }
        }

        private List<Dictionary<string, object>> CreatePostdata()
        {

            List<Dictionary<string, object>> postValueList = new List<Dictionary<string, object>>();

            try
            {
                String windowTitle = "";
                string[] tempData = new string[6];
                Int32 myCount = 0;
                Boolean hasGroup = false;
                foreach (string[] data in Constants.SendData)
                {
                    if (windowTitle == "")
                    {
                        windowTitle = data[0];
                        myCount++;
                        tempData[0] = windowTitle;
                        tempData[1] = data[1];
                        tempData[2] = data[1];
                        tempData[3] = data[2];
                        tempData[4] = data[3];
                        tempData[5] = myCount.ToString();
                        hasGroup = true;
                    }
                    else if (windowTitle != data[0])
                    {
                        var model = new PostDataModel(tempData);
                        postValueList.Add(model.Postdata);

                        windowTitle = data[0];
                        myCount = 1;
                        tempData[0] = windowTitle;
                        tempData[1] = data[1];
                        tempData[2] = data[1];
                        tempData[3] = data[2];
                        tempData[4] = data[3];
                        tempData[5] = myCount.ToString();

                        hasGroup = true;
                    }
                    else
                    {
                        myCount++;
                        tempData[2] = data[1];
                        tempData[5] = myCount.ToString();

                        hasGroup = true;
                    }
                }

                if (hasGroup)
                {
                    var model = new PostDataModel(tempData);
                    postValueList.Add(model.Postdata);
                }

                return postValueList;
            }
            catch (Exception ex)
            {
                string exceptionMessage = "CreatePostdata Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
                return postValueList;
            }
        }

        private List<Dictionary<string, object>> CreateFirstData()
        {
            List<Dictionary<string, object>> postValueList = new List<Dictionary<string, object>>();

            String windowTitle = "";
            string[] tempData = new string[6];

            foreach (string[] data in Constants.SendData)
            {
                windowTitle = data[0];
                tempData[0] = windowTitle;
                tempData[1] = data[1];
                tempData[2] = data[1];
                tempData[3] = data[2];
                tempData[4] = data[3];
                tempData[5] = "1";
            }

            var model = new PostDataModel(tempData);
            postValueList.Add(model.Postdata);

            return postValueList;
        }

        private string CreateJson(List<Dictionary<string, object>> chunk)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(chunk);
        }

        public async Task PostForFileAsync()
        {
            await Task.Run(() =>
            {
                PostForFile();
            });
        }

        //ログ送信
        public void PostForFile()
        {
            try
            {
                string beforePath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.BeforePostPath);
                string afterPath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostLogPath);
                string errPath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath);

                //成功・失敗フォルダ作成
                Directory.CreateDirectory(afterPath);
                Directory.CreateDirectory(errPath);

                if (string.IsNullOrEmpty(Properties.Settings.Default.Token))
                    return;

                var files = Directory.EnumerateFiles(beforePath, "*.json");

                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);

                    foreach (string file in files)
                    {
                        try
                        {
                            StringContent content =
                                new StringContent(File.ReadAllText(file), Encoding.UTF8, "application/json");

                            HttpResponseMessage response =
                                httpClient.PostAsync(Properties.Settings.Default.PostURL, content)
                                          .GetAwaiter().GetResult();

                            using (response)
                            {
                                if (response.IsSuccessStatusCode)
                                {
                                    // Success: move file to Send folder
                                    string afterName = Path.Combine(afterPath, Path.GetFileName(file));
                                    File.Move(file, afterName);
                                }
                                else
                                {
                                    // Non-success: move file to Err folder
                                    string errName = Path.Combine(errPath, Path.GetFileName(file));
                                    File.Move(file, errName);
                                }
                            }
                        }
                        catch
                        {
                            // On error: move file to Err folder (移動できないときは残して次のファイルへ)
                            try
                            {
                                string errName = Path.Combine(errPath, Path.GetFileName(file));
                                File.Move(file, errName);
                            }
                            catch (Exception ex)
                            {
                                string exceptionMessage = "PostForFile Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                                Constants.logger.Error(exceptionMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "PostForFile Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
        }


        // チェック
        public async void CheckB2CUser()
        {
            HttpResponseMessage response = null;
            StringContent content = null;

            try
            {
                string jsonPostData = "";
                //Post
                using (HttpClient httpClient = new HttpClient())
                {
                    //ヘッダー追加
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);
                    //JSONデータの作成
                    content = new StringContent(jsonPostData, Encoding.UTF8, "application/json");
                    //Post送信
                    response = httpClient.PostAsync(Properties.Settings.Default.ChexkB2CURL, content).GetAwaiter().GetResult();

                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<Dictionary<string, object>>(await response.Content.ReadAsStringAsync());
                        var code = result.ContainsKey("code") ? result["code"].ToString() : "999";

                        if (code == "999")
                        {
                            Properties.Settings.Default.Token = string.Empty;
                            Properties.Settings.Default.FIRST_RUN_FLG = true;
                            Properties.Settings.Default.signinstate = false;
                            Properties.Settings.Default.Save();
                            Constants.SendData.Clear();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string exceptionMessage = "CheckB2CUser Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
            finally
            {
                response?.Dispose();
                content?.Dispose();
            }
        }
    }
}
