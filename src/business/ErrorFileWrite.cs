using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SolriVia.business
{
    internal class ErrorFileWrite
    {
        public static void CreateErrorLog(string jsonPostData)
        {
            try
            {
                // ログファイル名はシステム時刻+一意の値+「.json」（同じ秒のファイルを上書きしない）
                DateTime sysTime = DateTime.Now;
                string fileName = sysTime.ToString("yyyyMMdd_HHmmss") + "_" + Guid.NewGuid().ToString("N") + ".json";

                // フォルダチェック
                string outPutPath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.PostErrPath);

                if (!Directory.Exists(outPutPath))
                {
                    Directory.CreateDirectory(outPutPath);
                }

                // Jsonファイル
                File.WriteAllText(Path.Combine(outPutPath, fileName), jsonPostData);
            }
            catch (Exception ex)
            {
                string exceptionMessage = "Post HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
        }

        public static string GetPendingLog()
        {
            List<Dictionary<string, object>> postValueList = new List<Dictionary<string, object>>();

            string windowTitle = "";
            string[] tempData = new string[6];
            int myCount = 0;
            bool hasGroup = false;

            try
            {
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
            }
            catch (Exception ex)
            {
                string exceptionMessage = "GetPendingLog Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }

            return JsonConvert.SerializeObject(postValueList);
        }
    }
}
