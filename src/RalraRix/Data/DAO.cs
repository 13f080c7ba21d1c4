/*
 * Reads and writes whole text files holding JSON, wrapping loaded text in a MiniJSON JSON object
 * by assigning its serialized property, and also loads JSON from a Unity Resources text asset. The
 * load methods treat a missing or empty file as failure, reporting it through a null return or a
 * false result depending on the overload. Saving writes the full string and replaces any earlier
 * content. The class holds no state, so one instance can serve any number of calls.
 */
using UnityEngine;
using System.IO;
using System;
using MiniJSON;

namespace RalraRix.Data
{
    public class DAO
    {

        public DAO()
        {
            
        }


        /// <summary>
        /// Returns null for a missing file, an empty file, or any exception while reading, which is
        /// logged; callers must check for null before use.
        /// </summary>
        public MiniJSON.JSON LoadJSONObject(string FilePath)
        {
            try
            {
                if (!File.Exists(FilePath))
                {
                    return null;
                }

                string content = string.Empty;

                
                using(StreamReader reader = new StreamReader(FilePath))
                {
                     content = reader.ReadToEnd();				
				}
				

                JSON js = new JSON();
                if (content != string.Empty)
                {
                    js.serialized = content;
                }
                else return null;

                return js;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return null;
            }
        }

        /// <summary>
        /// text stays empty on every false return, and an empty file counts as not loaded. Unlike
        /// the overload above, read errors here are not caught and reach the caller.
        /// </summary>
        public bool LoadString(string FilePath, out string text)
        {
            text = string.Empty;
            if (!File.Exists(FilePath))
            {
                return false;
            }

            string content = string.Empty;

            using (StreamReader reader = new StreamReader(FilePath))
            {
                content = reader.ReadToEnd();
            }

            if (content != string.Empty)
            {
                text = content;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// js is never null on return, even when the result is false, so callers should test the
        /// returned bool rather than js.
        /// </summary>
        public bool LoadJSONObject(string FilePath, out JSON js)
        {
            if (!File.Exists(FilePath))
            {
                js = new JSON();
                return false;
            }

            string content = string.Empty;

            using (StreamReader reader = new StreamReader(FilePath))
            {
                content = reader.ReadToEnd();
            }

            js = new JSON();
            if (content != string.Empty)
            {
                js.serialized = content;
            }
            else return false;

            return true;
        }

        /// <summary>
        /// A missing resource, or one that is not a TextAsset, is logged and yields an empty JSON
        /// object rather than null.
        /// </summary>
        public JSON LoadJSONObjectFromResources(string ResourcePath)
        {
            TextAsset textAsset = Resources.Load(ResourcePath) as TextAsset;

            JSON js = new JSON();

            if(textAsset == null)
            {
                Debug.LogError("could not load resource " + ResourcePath);
                return js;
            }
            js.serialized = textAsset.text;

            return js;
        }

        /// <summary>
        /// Rejects null data and data whose serialized text is empty or the literal "NULL" before
        /// handing off to SaveJSONString.
        /// </summary>
        public bool SaveObjectToJSON(string FilePath, JSONObject data)
        {
            if (data == null || data.serialized == string.Empty || data.serialized == "NULL")
            {
                Debug.LogError("given data is null");
                return false;
            }

            return SaveJSONString(FilePath, data.serialized);
        }

        public bool SaveString(string FilePath, string data)
        {
           if(!File.Exists(FilePath))
           {
               File.Create(FilePath).Close();
           }


           // A StreamWriter opened with only a path overwrites the file rather than appending, so
           // old content is replaced.
           using (StreamWriter writer = new StreamWriter(FilePath))
           {
             
               writer.Write(data);
               writer.Close();
           }

           return true;

        }

        public bool SaveJSONString(string FilePath, string data)
        {
            if (!File.Exists(FilePath))
            {
                File.Create(FilePath).Close();
            }

            using (StreamWriter writer = new StreamWriter(FilePath))
            {  
                writer.Write(data);
                writer.Close();
            }

            return true;
        }

        public bool FileExists(string FilePath)
        {
            return File.Exists(FilePath);
        }

    }
}
