using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace leomonitor
{
    class Program
    {
        static void Main(string[] args)
        {
            DeleteFile("logs", -1);
            DeleteFile("mapping",-3);

            Process[] processes = Process.GetProcessesByName("leo_main");
            if(processes.Length> 4)
            {
                Console.WriteLine("目前leo_main正常執行");
            }
            else
            {
                foreach (Process p1 in processes)
                {
                    p1.Kill();
                }
                
                processes = Process.GetProcessesByName("chrome");
                foreach (Process p in processes)
                {
                    p.Kill();
                }
                
                processes = Process.GetProcessesByName("chromedriver");
                foreach (Process p in processes)
                {
                    p.Kill();
                }

                Thread.Sleep(10000);
                Process.Start("leo_main.exe");
            }
        }
        
        /// <SUMMARY> 
        /// 刪除目錄下指定日期的檔案(檔案的最後修改時間) 
        /// </SUMMARY> 
        /// <PARAM name="path">要刪除的檔案路徑</PARAM> 
        /// <PARAM name="iDay">時間天數(天數之前的檔案)</PARAM> 
        private static void DeleteFile(string path, int iDay)
        {
            //檢查目錄是否存在
            if (!Directory.Exists(path))
            {
                Console.WriteLine("指定的路徑不存在");
                return;
            }

            string[] strFiles = Directory.GetFiles(path);

            bool isDelete = false;
            DateTime dtDel = DateTime.Now.AddDays(iDay);
            List<string> fileNames = new List<string>();
            
            //迴圈處理每一個檔案
            foreach (string file in strFiles)
            {
                //檔案不存在
                if (!System.IO.File.Exists(file)) continue;
                
                isDelete = dtDel > System.IO.File.GetLastWriteTime(file);                
                if(isDelete)
                    fileNames.Add(file);
            }
            
            fileNames.ForEach(f => {Console.WriteLine(string.Format("刪除檔案：{0}\t該檔案的最後修改時間為：{1}", f, System.IO.File.GetLastWriteTime(f))); System.IO.File.Delete(f);});
        }      
    }
}
