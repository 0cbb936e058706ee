/*
 * Formats byte counts as readable sizes and moves objects to and from JSON text files with Unity's
 * JsonUtility. Loading turns every exception into default(T), while saving lets file errors reach
 * the caller.
 */
using System.IO;
using UnityEngine;

namespace ObvaTro
{
    public static class UtilFile
    {
        // 2^10 (Byte in KB)
        private static readonly float KILO_BYTE_SIZE = Mathf.Pow(2f, 10f);
        // 2^20 (Byte in MB)
        private static readonly float MEGA_BYTE_SIZE = Mathf.Pow(KILO_BYTE_SIZE, 2f);
        // 2^30 (Byte in GB)
        private static readonly double GIGA_BYTE_SIZE = Mathf.Pow(KILO_BYTE_SIZE, 3f);
        // 2^40 (Byte in TB)
        private static readonly double TERA_BYTE_SIZE = Mathf.Pow(KILO_BYTE_SIZE, 4f);

        /// <summary>
        /// Picks the largest power-of-1024 unit the length reaches and prints at most two decimals,
        /// e.g. 1536 gives 1.5 KB, 1500000 gives 1.43 MB and 1023 stays 1023 Bytes; negative
        /// lengths also land in the Bytes branch.
        /// </summary>
        public static string FileLengthToString(long fileLength)
        {
            string strByte;

            if (fileLength < KILO_BYTE_SIZE)
            {
                strByte = fileLength.ToString() + " Bytes";
            }
            else if (fileLength < MEGA_BYTE_SIZE)
            {
                strByte = string.Format("{0:0.##}", fileLength / KILO_BYTE_SIZE) + " KB";
            }
            else if (fileLength < GIGA_BYTE_SIZE)
            {
                strByte = string.Format("{0:0.##}", fileLength / MEGA_BYTE_SIZE) + " MB";
            }
            else if (fileLength < TERA_BYTE_SIZE)
            {
                strByte = string.Format("{0:0.##}", fileLength / GIGA_BYTE_SIZE) + " GB";
            }
            else
            {
                strByte = string.Format("{0:0.##}", fileLength / TERA_BYTE_SIZE) + " TB";
            }

            return strByte;
        }

        // 파일로 부터 T 오브젝트를 로드합니다.
        public static T LoadJsonToObject<T>(string loadPath)
        {
            // Any failure, such as a missing file, an IO error or malformed JSON, ends in the
            // catch and returns default(T) without logging.
            try
            {
                using (TextReader loadFile = new StreamReader(loadPath))
                {
                    T loadObject = JsonUtility.FromJson<T>(loadFile.ReadToEnd());

                    // Only a null parse result is logged here, unlike the silent catch below.
                    if (loadObject == null)
                    {
                        DebugEmpty.LogError("UtilFile.LoadObject( " + loadPath + " ) - failed read json data");
                        loadObject = default(T);
                    }

                    loadFile.Close();

                    return loadObject;
                }
            }
            catch
            {
                return default(T);
            }
        }


        // 오브젝트를 파일로 부터 파싱후 저장합니다.
        public static void SaveObjectToJson<T>(T saveObject, string savePath, bool prettyPrint = true)
        {
            // A StreamWriter opened on a path creates the file or overwrites an existing one; the
            // JSON is indented when prettyPrint is true.
            using (TextWriter saveFile = new StreamWriter(savePath))
            {
                saveFile.Write(JsonUtility.ToJson(saveObject, prettyPrint));
                saveFile.Flush();
                saveFile.Close();
            }
        }
    }
}
