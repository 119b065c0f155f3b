using System;
using System.IO;
using System.Text;

namespace SolriVia.business
{
    internal class CreateSendData
    {
        public void CreateData()
        {
            // 成功確認用ファイルの作成（送信前）
            string beforeFileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".json";
            string beforePath = Path.Combine(Constants.BaseFilePath, Constants.logs, Constants.BeforePostPath);
            string beforeName = Path.Combine(beforePath, beforeFileName);

            try
            {
                //送信前フォルダ作成
                Directory.CreateDirectory(beforePath);

                if (string.IsNullOrEmpty(Properties.Settings.Default.Token))
                    return;

                string jsonPostData = ErrorFileWrite.GetPendingLog();

                if (string.IsNullOrWhiteSpace(jsonPostData))
                    return;

                // Jsonファイル
                using (StreamWriter sw = new StreamWriter(beforeName, false, Encoding.UTF8))
                {
                    sw.Write(jsonPostData);
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = "CreateData HttpRequestException Message:" + ex.Message + " StackTrace:" + ex.StackTrace;
                Constants.logger.Error(exceptionMessage);
            }
            finally
            {
                Constants.SendData.Clear();
            }
        }
    }
}
