using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace SolriVia.business
{
    internal class ErrDataSend
    {
        public static void DataSend()
        {
            //失敗したデータの送信 (失敗フォルダが無ければ作成)
            Directory.CreateDirectory(Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath));
            var files = Directory.EnumerateFiles(Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath), "*.json");
            if (files.Count() > 0)
            {
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        foreach (string file in files)
                        {
                            string jsonContent = File.ReadAllText(file);

                            try
                            {
                                StringContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);
                                HttpResponseMessage response = httpClient.PostAsync(Properties.Settings.Default.PostURL, content).Result;
                                if (!response.IsSuccessStatusCode)
                                    throw new System.Net.Http.HttpRequestException();

                                // Success: delete the file
                                File.Delete(file);
                            }
                            catch (HttpRequestException ex)
                            {
                                string exceptionMessage = "DataSend HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                                Constants.logger.Error(exceptionMessage);
                            }
                            catch (Exception ex)
                            {
                                string exceptionMessage = "DataSend HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                                Constants.logger.Error(exceptionMessage);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string exceptionMessage = "DataSend HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                    Constants.logger.Error(exceptionMessage);
                }
                finally
                {
                    Constants.ErrorSendData.Clear();
                }
            }
        }

        public static void DataSendOld()
        {
            //失敗したデータの送信 (失敗フォルダが無ければ作成)
            Directory.CreateDirectory(Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath));
            var files = Directory.EnumerateFiles(Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath), "*.log");
            if (files.Count() != 0)
            {
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        //ファイルの読み込み
                        foreach (var file in files)
                        {
                            // ファイルごとに送信するので、前のファイルのデータは送らない
                            Constants.ErrorSendData.Clear();
                            string[] lines = System.IO.File.ReadAllLines(file);
                            foreach (string line in lines)
                            {
                                // ファイルからデータを読み込んでConstants.ErrorSendDataにAdd
                                string tempData = line.Remove(line.Length - 1, 1);
                                //バイトに直して、後ろから','を検索
                                Encoding enc = Encoding.GetEncoding("Shift_JIS");
                                byte[] buf = enc.GetBytes(tempData);
                                int colum = 0;
                                string[] fields = new string[4];
                                string[] data = new string[4];
                                int strLength = buf.Length;
                                int fieldLength = 0;
                                for (int num = buf.Length; num > 0; num--)
                                {
                                    if (colum < 3)
                                    {
                                        if (enc.GetString(buf, num - 1, 1) == ",")
                                        {
                                            fieldLength = strLength - num;
                                            fields[colum] = enc.GetString(buf, strLength - fieldLength, fieldLength);
                                            strLength = strLength - fieldLength - 1;
                                            colum++;
                                        }
                                    }
                                    else
                                    {
                                        fields[colum] = enc.GetString(buf, 0, strLength);
                                        colum = 0;
                                        break;
                                    }
                                }

                                data[0] = fields[3];
                                data[1] = fields[2];
                                data[2] = fields[1];
                                data[3] = fields[0];

                                Constants.ErrorSendData.Add(data);
                            }

                            // JSONデータの作成
                            StringContent content = new StringContent(CreateJsonOld(), Encoding.UTF8, "application/json");
                            // ヘッダー追加
                            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Properties.Settings.Default.Token);
                            HttpResponseMessage response = httpClient.PostAsync(Properties.Settings.Default.PostURL, content).Result;
                            if (!response.IsSuccessStatusCode)
                            {
                                throw new HttpRequestException();
                            }

                            //Logファイルの削除
                            File.Delete(file);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string exceptionMessage = "DataSendOld Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                    Constants.logger.Error(exceptionMessage);
                }
                finally
                {
                    Constants.ErrorSendData.Clear();
                }
            }
        }

        private static string CreateJson(List<Dictionary<string, object>> chunk)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(chunk);
        }

        private static string CreateJsonOld()
        {
            List<Dictionary<string, object>> postValueList = new List<Dictionary<string, object>>();

            String windowTitle = "";
            string[] tempData = new string[6];
            Int32 myCount = 0;
            Boolean hasGroup = false;
            foreach (string[] data in Constants.ErrorSendData)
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

            return Newtonsoft.Json.JsonConvert.SerializeObject(postValueList);
        }
    }
}
