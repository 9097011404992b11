/*
 * Builds save paths for captured images: a fixed folder under the application's data path, plus
 * PNG and JPG file names stamped with the current time.
 */
using System;
using UnityEngine;

namespace Beltemex.SkyboxCapture
{
    public class PathSetup
    {
        public static string SaveFolder
        {
            get
            {
                return Application.dataPath + "/MyGame/Cubemap/";
            }
        }

        public static string PngFilePath
        {
            get
            {
                // The stamp is precise only to the second, so two reads within the same second
                // return the same path.
                return SaveFolder + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
            }
        }

        public static string JpgFilePath
        {
            get
            {
                return SaveFolder + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".jpg";
            }
        }

        /// <summary>
        /// Both fields are read once, when the type is initialized.
        /// </summary>
        public static string persistentDataPath = Application.persistentDataPath;
        public static string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }
}
