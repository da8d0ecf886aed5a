/*
 * Maps device hardware IDs to encrypted driver INF files and installs them. On first use of the
 * type, the static constructor decrypts the shared map file and parses its INF entries into two
 * lowercase-keyed tables, split by NEEDMODE. FindAndInstallInf takes a fixed encrypted file for
 * the ADB and USB types. For OTHERS it looks the hardware ID up in the table chosen by OS bitness.
 * The chosen file is decrypted next to itself, passed to DriverFunction.installDriverFromInf, and
 * deleted again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Tools;
using System.IO;

namespace USB
{
    /// <summary>
    /// Inf 파일 설치맵 관리
    /// </summary>
    public class InfMap
    {
        /// <summary>
        /// 설치결과
        /// </summary>
        public enum InstallResult
        {
            /// <summary>
            /// 설치성공
            /// </summary>
            InstallSucceed,
            /// <summary>
            /// 설치실패
            /// </summary>
            InstallFailed,
            /// <summary>
            /// 관리 매핑에서 Inf 파일을 찾을 수 없음
            /// </summary>
            NotFound
        }

        /// <summary>
        /// Inf 파일 종류
        /// </summary>
        public enum InfType
        {
            ADB_COMMON_INF,
            USB_COMMON_INF,
            /// <summary>
            /// Only this type uses the parsed map, so an ID that is not in the map returns
            /// NotFound.
            /// </summary>
            OTHERS
        }
        #region 생성자
        /// <summary>
        /// 32비트, 64비트 지원 삼星 공통 드라이버 해시 테이블
        /// </summary>
        private static Dictionary<string, string> mSumsumDrivers32 = new Dictionary<string, string>();

        /// <summary>
        /// 32비트, 64비트 지원 삼星 공통 드라이버 해시 테이블
        /// </summary>
        private static Dictionary<string, string> mSumsumDrivers64 = new Dictionary<string, string>();

        /// <summary>
        /// InfMap.xml을 암호화 한 파일이 있는 현 폴더
        /// </summary>
        private static string mCurrentFolderPath = Environment.CurrentDirectory;

        /// <summary>
        /// 32/64 비트 공용 InfMap.xml 복호화된 파일경로
        /// </summary>
        private static string mCommonInfMapPath = mCurrentFolderPath + "\\InfMap.xml";

        /// <summary>
        /// 암호화된 파일 경로
        /// </summary>
        private static string mEncryptedAdbInfPath = mCurrentFolderPath + "\\adb.bin";

        /// <summary>
        /// 암호화된 파일 경로
        /// </summary>
        private static string mEncryptedUsbInfPath = mCurrentFolderPath + "\\usb.bin";

        /// <summary>
        /// Runs once, before the first use of any InfMap member, so both tables are filled before
        /// FindAndInstallInf reads them; the path fields are already fixed from the working
        /// directory by then, so a later directory change does not move them.
        /// </summary>
        static InfMap()
        {
            loadInfMap();
        }
        #endregion
        /// <summary>
        /// 인프맵 분석
        /// </summary>
        internal static void loadInfMap()
        {
            // A second call adds the same HIDs again, and Dictionary.Add throws on a key that is
            // already present.
            summsungInfMapAnalize(mCommonInfMapPath);
        }

        #region 드라이버 설치 api
        /// <summary>
        /// 하드웨어ID과 인프맵에 따라 인프 파일을 찾고 설치 실행
        /// </summary>
        /// <param name="hid">하드웨어 ID</param>
        /// <returns></returns>
        public static InstallResult FindAndInstallInf(String hid, InfType type, String instanceID)
        {
            Dictionary<string, string> map = getKeyMapByOSVersion();
            switch (type)
            {
                case InfType.ADB_COMMON_INF:
                    {
                        return FindAndInstallInf(hid, mEncryptedAdbInfPath, instanceID);
                    }                   
                case InfType.USB_COMMON_INF:
                    {
                        return FindAndInstallInf(hid, mEncryptedUsbInfPath, instanceID);
                    }               
                case InfType.OTHERS:
                    {
                        // Keys are stored lowercase, so the ID is lowercased for both the check
                        // and the read; a null map, from an unrecognised bitness, falls through to
                        // NotFound.
                        if (map != null && map.ContainsKey(hid.ToLower()))
                        {
                            // The table value is a path relative to the working folder, and the
                            // private overload treats it as an encrypted file whose last three
                            // characters are trimmed.
                            return FindAndInstallInf(hid, mCurrentFolderPath + "\\" + map[hid.ToLower()], instanceID);
                        }
                        return InstallResult.NotFound;
                    }
                default:
                    {
                        return  InstallResult.NotFound;
                    }                   
            }                         
        }

        private static Dictionary<string,string> getKeyMapByOSVersion()
        {
            // x86 selects the table built from NEEDMODE adb entries and x64 the table built from
            // every other mode; any other answer gives null.
            string os = CheckWinVersion.Detect3264();
            if (os == "x86")
            {
                return mSumsumDrivers32;
            }
            else if(os == "x64")
            {
                return mSumsumDrivers64;
            }
            return null;
        }
        /// <summary>
        /// 인프 파일 설치 실행
        /// </summary>
        /// <param name="hid">하드웨어 아이디</param>
        /// <param name="infPath">인프 파일경로</param>
        /// <returns>설치결과</returns>
        private static InstallResult FindAndInstallInf(String hid, String infPath, String instanceID)
        {
            // Names the decrypted output by dropping the last three characters, e.g. C:\w\adb.bin
            // becomes C:\w\adb., written beside the encrypted file.
            string infName = infPath.Substring(0, infPath.Length - 3);
            // A failed decryption is reported as NotFound, and no install is attempted.
            if (!EnciphermentUtils.EnciphermentUtils.DecryptData(infPath, infName))
            {
                return InstallResult.NotFound;
            }          
            // A return of 0 counts as success and any other value gives InstallFailed; the
            // decrypted copy is deleted on both paths.
            if (DriverFunction.installDriverFromInf(infName, hid, instanceID) == 0)
            {
                File.Delete(infName);
                return InstallResult.InstallSucceed;
            }
            File.Delete(infName);
            return InstallResult.InstallFailed;
        }
        #endregion
        #region HID-Infpath매핑 처리
        /// <summary>
        /// 서로 다른 맵핑을 가지는 비트별 인프맵 파일을 동시에 처리
        /// </summary>
        /// <param name="xmlpath"></param>
        private static void summsungInfMapAnalize(String xmlpath)
        {
            // When this check is false nothing is parsed and both tables stay empty, so every
            // OTHERS lookup returns NotFound.
            if (RendadexDebug.DebugInfo.isSuperUserLocale())
            {
                // Same three-character trim as the install path: ...\InfMap.xml decrypts to
                // ...\InfMap.; a failed decryption leaves both tables empty.
                string infName = xmlpath.Substring(0, xmlpath.Length - 3);
                if (!EnciphermentUtils.EnciphermentUtils.DecryptData(xmlpath, infName))
                {
                    return;
                }
                XmlDocument doc = new XmlDocument();
                
                // Load errors are swallowed; the decrypted copy is deleted right after a
                // successful load.
                try
                {
                    doc.Load(infName);
                    File.Delete(infName);                   
                }
                catch (Exception)
                {
                }
                // Each INF element needs non-empty HID, INFPATH and NEEDMODE children after
                // trimming, and an entry missing any of them is skipped.
                XmlNodeList infs = doc.SelectNodes("/DRIVERINFO/INFS/INF");
                foreach (XmlNode infNode in infs)
                {
                    string hid = null;
                    XmlNode hidNode = infNode.SelectSingleNode("HID");
                    if (hidNode != null)
                    {
                        hid = hidNode.InnerText.Trim();
                    }
                    string infPath = null;
                    XmlNode infPathNode = infNode.SelectSingleNode("INFPATH");
                    if (infPathNode != null)
                    {
                        infPath = infPathNode.InnerText.Trim();
                    }
                    string needmode = null;
                    XmlNode needModeNode = infNode.SelectSingleNode("NEEDMODE");
                    if (needModeNode != null)
                    {
                        needmode = needModeNode.InnerText.Trim();
                    }
                    if (!String.IsNullOrEmpty(hid) && !String.IsNullOrEmpty(infPath) && !String.IsNullOrEmpty(needmode))
                    {
                        // NEEDMODE adb, in any letter case, goes to the 32 table and every other
                        // mode to the 64 table; the HID is lowercased to match the lookup, and a
                        // repeated HID within one table makes Add throw.
                        if (needmode.ToLower().Equals("adb"))
                        {
                            mSumsumDrivers32.Add(hid.ToLower(), infPath);
                        }
                        else
                        {
                            mSumsumDrivers64.Add(hid.ToLower(), infPath);
                        }

                    }
                }
            }
        }
        #endregion
    }
}
