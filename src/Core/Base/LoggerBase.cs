/*
 * Parses the LoggerConfig app setting, a semicolon-separated list of key=value pairs, into a
 * dictionary. Both Mongo classes call it in their constructors to read connectionString, database
 * and collection.
 */
namespace Logger.Core.Base
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    public abstract class LoggerBase
    {
        public Dictionary<string, string> GetParameters()
        {
            string configuration = ConfigurationManager.AppSettings["LoggerConfig"];

            if (string.IsNullOrEmpty(configuration))
            {
                throw new Exception("Can't read LoggerConfig section in configuration file");
            }

            Dictionary<string, string> parms = new Dictionary<string, string>();

            foreach (string str in configuration.Split(';'))
            {
                // Splits only at the first '=', so a value may itself contain '='. An entry
                // without '=' has no second element and throws.
                string[] str_split = str.Split(new char[] { '=' }, 2);
                parms.Add(str_split[0], str_split[1]);
            }

            if (parms["dbtype"] != "mongodb")
            {
                throw new Exception("The configuration does not apply to mongodb. The parameter dbtypy isn't right!");
            }

            // Counting dbtype, exactly five entries are required. A repeated key already throws
            // from Add.
            if (parms.Count != 5)
            {
                throw new Exception("The configuration file is not correct!");
            }

            return parms;
        }
    }
}
