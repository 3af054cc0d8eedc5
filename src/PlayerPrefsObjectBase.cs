/// <summary>
/// Holds one lazily created T per closed type and builds player-prefs keys. By default the prefix
/// is the signed-in Play Games user id, so "coins" becomes "abc_coins" for user "abc" and stays
/// "coins" when not signed in. Reset replaces the instance with a fresh T.
/// </summary>
public abstract class PlayerPrefsObjectBase<T> where T : PlayerPrefsObject, new()
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
				_instance = new T();

			return _instance;
		}
	}

	public static void Reset()
	{
		_instance = null;
		_instance = new T();
	}

	public static string FormatKey(string rawKey)
	{
		if (!prefix.IsNullOrEmpty())
			return string.Format("{0}_{1}", prefix, rawKey);

		return rawKey;
	}

	public static void DeleteAll()
	{
		PlayerPrefsHelper.DeleteAll();
	}

	protected static string prefix
	{
		get
		{
			return instance.GetFormattedPrefix();
		}
	}

	protected virtual string GetFormattedPrefix()
	{
		if (string.IsNullOrEmpty(GPSManager.userId))
			return string.Empty;

		return GPSManager.userId;
	}
}
