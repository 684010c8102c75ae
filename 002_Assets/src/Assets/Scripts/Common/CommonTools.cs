/*
 * Static helpers shared across the game: they turn epoch timestamps and durations into localized
 * text, hash strings to MD5 hex, cache the device identifier, count pages, and convert a player's
 * uid and platform id to and from string and long forms. Each method stands alone. The only static
 * state is the device identifier, which is filled on the first request and reused afterwards.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.Text;


public class CommonTools {
	/// <summary>
	/// Cached result of GetDeviceUID; null until the first call.
	/// </summary>
	private static string deviceUID;

    /// <summary>
    /// Treats ms as milliseconds since 1970-01-01, shifted to local time. Channels whose name
    /// contains "japan" get a fixed ja-JP pattern with the weekday, and there showSecond is the
    /// only flag used. Other channels join number-plus-localized-unit pieces. For 5 March 14:07
    /// with the defaults that gives 3 and the month text, 5 and the day text, a space, then 14 and
    /// 7, each followed by its unit text.
    /// </summary>
    public static string TimeToFormat(long ms, bool showMonth = true, bool showDay = true, bool showMinute = true, bool showSecond = false) {
		string result = string.Empty;

		DateTime localTime, dateTime;
		DateTime begin = new DateTime(1970, 1, 1);
		localTime = begin.ToLocalTime();
		dateTime = localTime.AddMilliseconds(ms);
		if (NetworkManager.GetChannelName().Contains("japan"))
        {

            if (showSecond)
                result = dateTime.ToString("yyyy/MM/dd(ddd) HH:mm:ss",
                            System.Globalization.CultureInfo.CreateSpecificCulture("ja-JP"));
            else
                result = dateTime.ToString("yyyy/MM/dd(ddd) HH:mm",
                            System.Globalization.CultureInfo.CreateSpecificCulture("ja-JP"));
        }
		else
		{
			if(showMonth) {
				result = string.Format("{0}{1}{2}", result, dateTime.Month, LocalizationTool.GetText("month"));
			}

			if(showDay) {
				result = string.Format("{0}{1}{2}", result, dateTime.Day, LocalizationTool.GetText("day"));
			}

			result = string.Format("{0} ", result);

			result = string.Format("{0}{1}{2}", result, dateTime.Hour, LocalizationTool.GetText("hour"));

			if(showMinute) {
				result = string.Format("{0}{1}{2}", result, dateTime.Minute, LocalizationTool.GetText("minute"));
			}

			if(showSecond) {
				result = string.Format("{0}{1}{2}", result, dateTime.Second, LocalizationTool.GetText("second"));
			}
		}

		return result;
	}
	public static string TimeToFormat2(long intervalMS, bool showSecond = false, bool showZero = true) {
		string result = string.Empty;

		// Integer division drops leftover milliseconds, so 1999 ms counts as 1 s.
		intervalMS = intervalMS / 1000;		// MS 转换为 S
		int day = (int)(intervalMS / (24 * 3600));
		int hour = (int)(intervalMS % (24 * 3600) / 3600);
		int minute = (int)((intervalMS % (24 * 3600)) % 3600 / 60);
		int second = (int)(intervalMS % 60);

		// Once a larger unit is written, pre forces every smaller unit to follow even when it is
		// zero. 90061000 ms gives 1 day 1 hour 1 minute. 3600000 ms with showZero false skips the
		// day but still writes 1 hour and 0 minutes.
		bool pre = false;

		if(day > 0 || showZero) {
			result = string.Format("{0}{1}{2}", result, day, LocalizationTool.GetText("tian"));
			pre = true;
		}

		if(hour > 0 || showZero || pre) {
			result = string.Format("{0}{1}{2}", result, hour, LocalizationTool.GetText("xiaoshi"));
			pre = true;
		}

		if(minute > 0 || showZero || pre) {
			result = string.Format("{0}{1}{2}", result, minute, LocalizationTool.GetText("minute"));
			pre = true;
		}


		if(showSecond) {
			if(second > 0 || showZero || pre) {
				result = string.Format("{0}{1}{2}", result, second, LocalizationTool.GetText("second"));
			}
		}

		return result;
	}

	/// <summary>
	/// Takes seconds, not milliseconds. With showDay false, days fold into the hour count and no
	/// day unit is written, so 90061 s gives 25 hours 1 minute.
	/// </summary>
	public static string TimeToFormat3(long intervalS, bool showDay, bool showSecond = false, bool showZero = true) {
		string result = string.Empty;

		int day = (int)(intervalS / (24 * 3600));
		int hour = 24;
		if(showDay) {
			hour = (int)((intervalS % (24 * 3600)) / 3600);
		} else {
			hour = (int)(intervalS / 3600);
		}
		int minute = (int)((intervalS % (24 * 3600)) % 3600 / 60);
		int second = (int)(intervalS % 60);

		bool pre = false;

		if(day > 0 || showZero) {
			if(showDay) {
				result = string.Format("{0}{1}{2}", result, day, LocalizationTool.GetText("tian"));
				pre = true;
			}
		}

		if(hour > 0 || showZero || pre) {
			result = string.Format("{0}{1}{2}", result, hour, LocalizationTool.GetText("xiaoshi"));
			pre = true;
		}

		if(minute > 0 || showZero || pre) {
			result = string.Format("{0}{1}{2}", result, minute, LocalizationTool.GetText("minute"));
			pre = true;
		}


		if(showSecond) {
			if(second > 0 || showZero || pre) {
				result = string.Format("{0}{1}{2}", result, second, LocalizationTool.GetText("second"));
			}
		}

		return result;
	}

	/// <summary>
	/// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two per byte, with any
	/// leading zero kept.
	/// </summary>
	public static string Md5Sum(string strToEncrypt)
	{
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		
		// hash bytes
		System.Security.Cryptography.MD5CryptoServiceProvider md5 =
			new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}

	/// <summary>
	/// On iOS the identifier comes from the native call, elsewhere from Unity's SystemInfo. Only a
	/// non-null result stops later calls from fetching it again.
	/// </summary>
	public static string GetDeviceUID() {
		if(deviceUID == null) {
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				deviceUID = iOSInterfaces.CallGetDeviceUID();
			} else {
				deviceUID = SystemInfo.deviceUniqueIdentifier;
			}
		}
		return deviceUID;
	}

    /// <summary>
    /// Ceiling division: 25 items at 10 per page give 2 full pages plus 1 for the remainder, 3 in
    /// all. countPerPage must be nonzero.
    /// </summary>
    public static int ComputePageCount(int totalSize, int countPerPage) {
        int count = totalSize / countPerPage;
        
        if(totalSize % countPerPage != 0) {
            ++count;
        }
        
        return count;
    }

    /// <summary>
    /// Parses "platform_uid": "3_12345" gives platformId 3 and uid 12345. A string without '_' is
    /// read as the uid with platformId 0, and null or empty gives zeros. Non-numeric parts make
    /// Convert.ToInt32 throw.
    /// </summary>
    public static void TranslateUidString(string uidString, out int uid, out int platformId) {
        if(string.IsNullOrEmpty(uidString) == false) {
            string[] subStr = uidString.Split(new char[]{'_'});
            
            if(subStr.Length > 1) {
                platformId = Convert.ToInt32(subStr[0]);
                uid = Convert.ToInt32(subStr[1]);
            } else {
                platformId = 0;
                uid = Convert.ToInt32(uidString);
            }
        } else {
            uid = 0;
            platformId = 0;
        }
    }

    /// <summary>
    /// Inverse of TranslateUidString: uid 12345 on platform 3 gives "3_12345".
    /// </summary>
    public static string MakeUidString(int uid, int platformId) {
        return string.Format("{0}_{1}", platformId, uid);
    }

    /// <summary>
    /// Packs both ids into one number, with the platform above the 10^8 place: uid 12345 on
    /// platform 3 gives 300012345.
    /// </summary>
    public static long MakeLongBlackListUid(int uid, int platformId) {
        return uid + platformId * 100000000;
    }
}
