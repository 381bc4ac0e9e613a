/*
 * Keeps the decoder's screen and cell layout as a list of ScreenObjectData keyed by ScreenIndex.
 * The static Instance loads that list lazily from DecoderInfo.xml in the current directory using
 * XmlSerializer, and Save writes it back. Each public setter finds its screen with a linear scan,
 * and the first match wins. SetCellCount, SetSingleCell, SetCellPlayData and SetCellLoopPlay
 * create the screen when it is missing. The color, playback-position and OSD setters leave the
 * data unchanged when the screen is unknown. Changes stay in memory until Save is called, and the
 * internal lookups serve TvWallControlEx's queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 解码信息类
    /// </summary>
    [Serializable]
    public class DecoderInfo
    {
        #region private实现
        /// <summary>
        /// 屏幕总数
        /// </summary>
        private int _screenCount =0;
        /// <summary>
        /// 屏幕对象集合
        /// </summary>
        private List<ScreenObjectData> _screenList =new List<ScreenObjectData>();
        #endregion private实现

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object from the
        /// XML file.
        /// </summary>
        public DecoderInfo() { }

        #region public Property
        /// <summary>
        /// 获取或设置总屏幕个数(0~n)
        /// </summary>
        public int ScreenCount
        {
            // ScreenCount is stored on its own, and nothing here keeps it equal to the number of
            // entries in ScreenList.
            get { return _screenCount; }
            set { _screenCount = value; }
        }
        /// <summary>
        /// 屏幕对象集,下标+索引值
        /// </summary>
        public List<ScreenObjectData> ScreenList
        {
            get { return _screenList; }
            set { _screenList = value; }
        }
        #endregion

        #region public method

        /// <summary>
        /// Both version methods return fixed strings, whatever state the object holds.
        /// </summary>
        public string GetVersion()
        {
            return "DecoderServer V1.1";
        }

        public string GetSDKVersion()
        {
            return "NetPosaSDK V3.0";
        }
        
        public void SetCellCount(int screenIndex, int cellCount)
        {
            // If the list holds two screens with the same ScreenIndex, only the first one is
            // updated.
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.CellCount = cellCount;
                    isExists = true;
                    break;
                }
            }
            // Creates the screen when it is missing. For example, SetCellCount(2, 4) on an empty
            // list adds one screen with ScreenIndex 2 and CellCount 4, and its other fields keep
            // their constructor defaults.
            if (!isExists)
            {
                ScreenObjectData ax = new ScreenObjectData();
                ax.ScreenIndex = screenIndex;
                ax.CellCount = cellCount;
                _screenList.Add(ax);
            }
        }

        public void SetSingleCell(int screenIndex,int cellIndex,bool isSingleCell)
        {
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.IsSingleCell = isSingleCell;
                    // Leaving full-screen mode discards cellIndex. SetSingleCell(0, 3, false)
                    // stores a SingleCellIndex of -1, while SetSingleCell(0, 3, true) stores 3.
                    ax.SingleCellIndex = isSingleCell ? cellIndex : -1;
                    isExists = true;
                    break;
                }
            }
            if (!isExists)
            {
                ScreenObjectData ax = new ScreenObjectData();
                ax.ScreenIndex = screenIndex;
                ax.IsSingleCell = isSingleCell;
                ax.SingleCellIndex = isSingleCell ? cellIndex : -1;
                _screenList.Add(ax);
            }
        }

        /// <summary>
        /// 设置视频通道播放数据
        /// </summary>
        public void SetCellPlayData(int screenIndex, int cellIndex, CellObjectData.SourceServerType serverType, string serverAddress, int serverPort, string channelName, string description)
        {
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    // The screen overwrites the matching cell's source and clears its OSD arrays,
                    // or adds a new cell if none matches.
                    ax.SetCellPlayData(cellIndex, serverType, serverAddress, serverPort, channelName, description);
                    isExists = true;
                    break;
                }
            }
            if (!isExists)
            {
                ScreenObjectData ax = new ScreenObjectData();
                ax.ScreenIndex = screenIndex;
                ax.SetCellPlayData(cellIndex, serverType, serverAddress, serverPort, channelName, description);
                _screenList.Add(ax);
            }
        }

        /// <summary>
        /// There is no branch that creates a screen, so a colour change for an unknown screen
        /// leaves the data unchanged. An unknown cell on a known screen is also ignored by
        /// ScreenObjectData.
        /// </summary>
        public void SetCellClientColorData(int screenIndex, int cellIndex, int brightness, int contrast, int saturation, int hue)
        {
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.SetCellClientColorData(cellIndex, brightness, contrast, saturation, hue);
                    isExists = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 回放时间轴移动
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <param name="cellIndex"></param>
        /// <param name="postime"></param>
        public void GetPlaybackStreamPos(int screenIndex, int cellIndex, long postime)
        {
            // Returns nothing. It stores postime on the matching cell as a string, and an unknown
            // screen or cell leaves the data unchanged.
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.GetPlaybackStreamPos(cellIndex, postime);
                    isExists = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置osd
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <param name="cellIndex"></param>
        /// <param name="osdInfo"></param>
        public void SetCellOsdInfo(int screenIndex, int cellIndex, Dictionary<int, string> osdInfo)
        {
            // The OSD entries replace the cell's key and text arrays. An unknown screen or cell
            // changes nothing.
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.SetCellOsdInfo(cellIndex, osdInfo);
                    isExists = true;
                    break;
                }
            }
        }


        /// <summary>
        /// Applies the single-cell overload to each index in turn. A null list throws
        /// NullReferenceException when the foreach starts.
        /// </summary>
        public void SetCellLoopPlay(int screenIndex, List<int> cellIndexList, bool isLoopPlay)
        {
            foreach (int cellIndex in cellIndexList)
            {
                SetCellLoopPlay(screenIndex, cellIndex, isLoopPlay);
            }
        }

        /// <summary>
        /// 设置窗格是否轮循
        /// </summary>
        public void SetCellLoopPlay(int screenIndex, int cellIndex, bool isLoopPlay)
        {
            // Both levels are created on demand. A missing screen is added here, and
            // ScreenObjectData.SetCellLoopPlay adds a missing cell.
            bool isExists = false;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    ax.SetCellLoopPlay( cellIndex,isLoopPlay);
                    isExists = true;
                    break;
                }
            }
            if (!isExists)
            {
                ScreenObjectData ax = new ScreenObjectData();
                ax.ScreenIndex = screenIndex;
                ax.SetCellLoopPlay(cellIndex, isLoopPlay);
                _screenList.Add(ax);
            }
        }
        #endregion public method

        #region internal method

        /// <summary>
        /// 获取指定屏幕的支持的窗格数
        /// </summary>
        internal int GetCellCountByScreenIndex(int screenIndex)
        {
            // Returns 0 for an unknown screen, which cannot be told apart from a screen configured
            // with zero cells.
            int cellCount = 0;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    cellCount = ax.CellCount;
                    break;
                }
            }
            return cellCount;
        }

        /// <summary>
        /// 获取指定屏幕对象(视频墙显示时使用)
        /// </summary>
        internal ScreenObjectData GetScreenInfoByScreenIndex(int screenIndex)
        {
            // Returns null when no screen has the given index.
            ScreenObjectData screenInfo = null;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIndex)
                {
                    screenInfo = ax;
                    break;
                }
            }
            return screenInfo;
        }

        /// <summary>
        /// 通过对象类型和公共连接参数检索特定视频通道是否已经存在于指定的解码器上
        /// </summary>
        /// <param name="serverType">SourceServerType</param>
        internal bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType,int screenIdex, string serverIp, int serverPort, string channelName)
        {
            // Only the given screen is searched. A cell matches when all four values are equal,
            // and the strings are compared case-sensitively with ==.
            bool isExists = false;

            ScreenObjectData screenInfo = null;
            foreach (ScreenObjectData ax in _screenList)
            {
                if (ax.ScreenIndex == screenIdex)
                {
                    screenInfo = ax;
                    break;
                }
            }

            if (screenInfo != null)
            {
                foreach (CellObjectData item in screenInfo.CellObjectDataList)
                {
                    if (item.ServerType == serverType && item.ServerAddress == serverIp && item.ServerPort == serverPort && item.ChannelName == channelName)
                    {
                        isExists = true;
                        break;
                    }
                }
            }
            else
            {
                isExists = false;
            }

            return isExists;
        }

        /// <summary>
        /// Searches every screen and returns true at the first matching cell. It returns false when
        /// nothing matches or the list is empty.
        /// </summary>
        internal bool IsExistsByObjectChannel(CellObjectData.SourceServerType serverType, string serverIp, int serverPort, string channelName)
        {
            ScreenObjectData screenInfo = null;
            foreach (ScreenObjectData ax in _screenList)
            {
                screenInfo = ax;
                if (screenInfo != null)
                {
                    foreach (CellObjectData item in screenInfo.CellObjectDataList)
                    {
                        if (item.ServerType == serverType && item.ServerAddress == serverIp && item.ServerPort == serverPort && item.ChannelName == channelName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion internal method

        /// <summary>
        /// 获取XML文件名
        /// </summary>
        /// <returns></returns>
        internal static string GetLocalParaXmlFile()
        {
            // The path is built from Environment.CurrentDirectory at call time, so a changed
            // working directory points the load and save at a different file.
            return  Environment.CurrentDirectory + "\\DecoderInfo.xml";
        }

        /// <summary>
        /// 从XML文件读取xml 数据到Object
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        internal static DecoderInfo GetLocalParaByXmlFile(String filename)
        {
            // The caller gets this default object whenever the file is missing or reading it
            // throws, because the catch below swallows every exception.
            DecoderInfo pObjects = new DecoderInfo();
            FileStream fileStream = null;
            try
            {
                if (File.Exists(filename))
                {
                    fileStream = new FileStream(filename, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(DecoderInfo));
                    pObjects = (DecoderInfo)serializer.Deserialize(fileStream);
                }
                else
                {
                    // Writes a default file when none exists. UpdateLocalParaObject always writes
                    // to the path from GetLocalParaXmlFile, whatever filename was passed.
                    DecoderInfo.UpdateLocalParaObject(pObjects);
                }
            }
            catch { }
            finally
            {
                // The stream is closed in finally, so the file is released even when
                // deserialization throws.
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
            return pObjects;
        }

        /// <summary>
        /// 读Xml文件到object
        /// </summary>
        /// <returns></returns>
        internal static DecoderInfo GetLocalParaByXmlFile()
        {
            return GetLocalParaByXmlFile(GetLocalParaXmlFile());
        }

        /// <summary>
        /// 将Object写到XML文件里去
        /// </summary>
        /// <param name="pObjects"></param>
        /// <returns></returns>
        internal static bool UpdateLocalParaObject(DecoderInfo pObjects)
        {
            TextWriter writer=null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DecoderInfo));
                 // StreamWriter with a single path argument creates or overwrites the file, so
                 // every save replaces the whole document.
                 writer = new StreamWriter(GetLocalParaXmlFile());
                serializer.Serialize(writer, pObjects);
            }
            catch (Exception)
            {
                // Any serialization or I/O failure is reported only as false.
                return false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
            return true;
        }

        private static DecoderInfo _instance = null;

        public static DecoderInfo Instance
        {
            get
            {
                // The first read of Instance loads the XML file, and later reads return the same
                // object.
                if (_instance == null)
                    _instance = GetLocalParaByXmlFile();
                return _instance;
            }

            set
            {
                // Assigning Instance first loads the file if nothing is loaded yet, and then
                // replaces the result with the assigned value.
                if (_instance == null)
                    _instance = GetLocalParaByXmlFile();
                _instance = value;
            }
        }
        public void Save()
        {
            // Save writes the static _instance and not the object it is called on, so calling it
            // on any DecoderInfo persists the singleton.
            UpdateLocalParaObject(_instance);
        }
    }
}
