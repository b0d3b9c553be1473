/*
 * Builds updater, downloader and activation-processor objects from configuration at run time. Each
 * method reads a NameValueCollection section under the UpdateServiceGroup group, resolves its
 * Assembly value to a location with ToPath, loads that assembly, creates its Type through the
 * parameterless constructor and casts the result to the requested interface.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;

namespace RALTAVIO.Deployment.UpdateService
{
   public abstract  class Factory
    {
       #region 私有函数
        /// <summary>
        /// 转换路径
        /// </summary>
        private static Func<string, string> ToPath =
            delegate(string path)
            {
                Uri uri;
                if (Uri.TryCreate(path, UriKind.Absolute, out uri)) return path;
                return string.Format("{0}/{1}", EnvironmentData.ServerSettings.DeployServer.TrimEnd('/'),path.Replace('\\','/').TrimStart('/'));
            };
        #endregion
       /// <summary>
       /// 获取抽象的升级器
       /// </summary>
       /// <returns>升级器</returns>
       public static IUpdater GetUpdater()
       {

           NameValueCollection section = ConfigurationManager.GetSection("UpdateServiceGroup/Updater") as NameValueCollection;
           // A missing section is the only case that returns null before loading. A Type name not
           // found in the assembly makes GetType return null, and CreateInstance then throws. A
           // created type that does not implement IUpdater ends as null through the cast.
           if (section == null) return null;
           string assemblyPath = ToPath(section["Assembly"]);

           Assembly assembly = Assembly.LoadFrom(assemblyPath);
           Type type = assembly.GetType(section["Type"]);
           object objectIUpdater = Activator.CreateInstance(type);
           return objectIUpdater as IUpdater;
       }
       /// <summary>
       /// 获取抽象的下载器
       /// </summary>
       /// <param name="downloaderName">下载器名称</param>
       /// <returns>下载器对象，失败返回空。</returns>
       public static IDownloader GetDownloader(string downloaderName)
       {

            // downloaderName is the section name, so each downloader needs its own section with
            // Assembly and Type keys.
            NameValueCollection section = ConfigurationManager.GetSection("UpdateServiceGroup/" + downloaderName) as NameValueCollection;
            if (section == null) return null;
            string assemblyPath = ToPath(section["Assembly"]);
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type type = assembly.GetType(section["Type"]);
            object objectIDownloader = Activator.CreateInstance(type);
            return objectIDownloader as IDownloader;
        }


       /// <summary>
       /// 获取抽象的升级执行器
       /// </summary>
       /// <param name="processorName">升级执行器名称</param>
       /// <returns>升级执行器对象，失败返回空。</returns>
       public static IActivationProcessor GetIActivationProcessor(string processorName)
       {

            NameValueCollection section = ConfigurationManager.GetSection("UpdateServiceGroup/" + processorName) as NameValueCollection;
            if (section == null) return null;
            string assemblyPath = ToPath(section["Assembly"]);
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type type = assembly.GetType(section["Type"]);
            object objectIActivationProcessor = Activator.CreateInstance(type);
            return objectIActivationProcessor as IActivationProcessor;
        }

    }
}
