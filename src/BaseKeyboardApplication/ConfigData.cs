using System;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media;

namespace BELMENIA.BaseKeyboardApplication
{
    /// <summary>
    /// Singleton wrapper that exposes the settings of a ConfigDataContainer and reads or writes
    /// them as XML at the path given to GetObject(string).
    /// </summary>
    public class ConfigData
    {
        /// <summary>
        /// Set by the private constructor itself, so the first call to GetObject(string) creates
        /// the one shared instance.
        /// </summary>
        private static ConfigData instance;
        private ConfigDataContainer container;
        private string path;

        /// <summary>
        /// Each property forwards to the current container, so after a successful
        /// DeserializeConfigData the values come from the loaded file.
        /// </summary>
        public double WindowLeft { get { return container.WindowLeft; } set { container.WindowLeft = value; } }
        public double WindowTop { get { return container.WindowTop; } set { container.WindowTop = value; } }
        public double WindowWidth { get { return container.WindowWidth; } set { container.WindowWidth = value; } }
        public double WindowHeight { get { return container.WindowHeight; } set { container.WindowHeight = value; } }
        public bool IsUseBackgroundImage { get { return container.IsUseBackgroundImage; } set { container.IsUseBackgroundImage = value; } }
        public string BackgroundImagePath { get { return container.BackgroundImagePath; } set { container.BackgroundImagePath = value; } }
        public bool IsBackgroundImageUniform { get { return container.IsBackgroundImageUniform; } set { container.IsBackgroundImageUniform = value; } }
        public Color BackgroundColor { get { return container.BackgroundColor; } set { container.BackgroundColor = value; } }
        public double BackgroundOpacity { get { return container.BackgroundOpacity; } set { container.BackgroundOpacity = value; } }
        public double KeyOpacity { get { return container.KeyOpacity; } set { container.KeyOpacity = value; } }
        public bool IsMonitorMouse { get { return container.IsMonitorMouse; } set { container.IsMonitorMouse = value; } }
        public bool IsAutoMoveWindow { get { return container.IsAutoMoveWindow; } set { container.IsAutoMoveWindow = value; } }
        public int MoveWindowJudgeTime { get { return container.MoveWindowJudgeTime; } set { container.MoveWindowJudgeTime = value; } }
        public bool IsAutoDecreaseWindowOpacity { get { return container.IsAutoDecreaseWindowOpacity; } set { container.IsAutoDecreaseWindowOpacity = value; } }
        public double AutoDecreaseWindowOpacity { get { return container.AutoDecreaseWindowOpacity; } set { container.AutoDecreaseWindowOpacity = value; } }
        public int DecreaseWindowOpacityJudgeTime { get { return container.DecreaseWindowOpacityJudgeTime; } set { container.DecreaseWindowOpacityJudgeTime = value; } }
        public bool IsAutoDecreaseBaseBoardOpacity { get { return container.IsAutoDecreaseBaseBoardOpacity; } set { container.IsAutoDecreaseBaseBoardOpacity = value; } }
        public double AutoDecreaseBaseBoardOpacity { get { return container.AutoDecreaseBaseBoardOpacity; } set { container.AutoDecreaseBaseBoardOpacity = value; } }
        public int DecreaseBaseBoardOpacityJudgeTime { get { return container.DecreaseBaseBoardOpacityJudgeTime; } set { container.DecreaseBaseBoardOpacityJudgeTime = value; } }
        public bool IsAutoMoveWindowBySwing { get { return container.IsAutoMoveWindowBySwing; } set { container.IsAutoMoveWindowBySwing = value; } }
        public int SwingJudgeCount { get { return container.SwingJudgeCount; } set { container.SwingJudgeCount = value; } }
        public bool IsChangeBackground { get { return container.IsChangeBackground; } set { container.IsChangeBackground = value; } }
        public Color BackgroundColor_Off { get { return container.BackgroundColor_Off; } set { container.BackgroundColor_Off = value; } }
        public string BackgroundImagePath_Off { get { return container.BackgroundImagePath_Off; } set { container.BackgroundImagePath_Off = value; } }
        public bool IsBackgroundImageUniform_Off { get { return container.IsBackgroundImageUniform_Off; } set { container.IsBackgroundImageUniform_Off = value; } }
        public bool IsLaunchWithAutoTransparent { get { return container.IsLaunchWithAutoTransparent; } set { container.IsLaunchWithAutoTransparent = value; } }
        public bool IsUseKanaKey { get { return container.IsUseKanaKey; } set { container.IsUseKanaKey = value; } }

        /// <summary>
        /// Assigns instance before the container is built; GetObject(string) relies on this, since
        /// it discards the result of new.
        /// </summary>
        private ConfigData() { instance = this; this.container = new ConfigDataContainer(); }
        /// <summary>
        /// Returns null until GetObject(string) has been called once, so callers must set the path
        /// first.
        /// </summary>
        public static ConfigData GetObject() { return instance; }
        public static ConfigData GetObject(string arg_path)
        {
            // Later calls reuse the same instance but overwrite its path, so the last path given
            // wins for both load and save.
            if (instance == null)new ConfigData();
            instance.path = arg_path;
            return instance;
        }

        /// <summary>
        /// Returns false instead of throwing on any I/O or serialization error, and the settings in
        /// memory are left as they were.
        /// </summary>
        public bool SerializeConfigData()
        {
            try
            {
                // FileMode.Create truncates an existing file, so a failure partway through can
                // leave a partial or empty file behind.
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    // XmlSerializer writes the public read/write properties of
                    // ConfigDataContainer, so a new setting must be added there as well as here.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ConfigDataContainer));
                    xmlSerializer.Serialize(fs, container);
                }
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Returns false when the file is missing, unreadable or not valid XML for
        /// ConfigDataContainer; callers then keep the defaults.
        /// </summary>
        public bool DeserializeConfigData()
        {
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ConfigDataContainer));
                        // A null result replaces the container before the check below, so after a
                        // false return here the properties can throw until a container is set
                        // again.
                        container = xmlSerializer.Deserialize(fs) as ConfigDataContainer;
                        if (container == null)return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception) { return false; }
        }
    }

    /// <summary>
    /// Plain serializable shape of the settings; it needs the public parameterless constructor
    /// below for XmlSerializer to create it.
    /// </summary>
    public class ConfigDataContainer
    {
        public double WindowLeft { get; set; }
        public double WindowTop { get; set; }
        public double WindowWidth { get; set; }
        public double WindowHeight { get; set; }
        public bool IsUseBackgroundImage { get; set; }
        public string BackgroundImagePath { get; set; }
        public bool IsBackgroundImageUniform { get; set; }
        public Color BackgroundColor { get; set; }
        public double BackgroundOpacity { get; set; }
        public double KeyOpacity { get; set; }
        public bool IsMonitorMouse { get; set; }
        public bool IsAutoMoveWindow { get; set; }
        public int MoveWindowJudgeTime { get; set; }
        public bool IsAutoDecreaseWindowOpacity { get; set; }
        public double AutoDecreaseWindowOpacity { get; set; }
        public int DecreaseWindowOpacityJudgeTime { get; set; }
        public bool IsAutoDecreaseBaseBoardOpacity { get; set; }
        public double AutoDecreaseBaseBoardOpacity { get; set; }
        public int DecreaseBaseBoardOpacityJudgeTime { get; set; }
        public bool IsAutoMoveWindowBySwing { get; set; }
        public int SwingJudgeCount { get; set; }
        public bool IsChangeBackground { get; set; }
        public Color BackgroundColor_Off { get; set; }
        public string BackgroundImagePath_Off { get; set; }
        public bool IsBackgroundImageUniform_Off { get; set; }
        public bool IsLaunchWithAutoTransparent { get; set; }
        public bool IsUseKanaKey { get; set; }

        public ConfigDataContainer() { }
    }
}
