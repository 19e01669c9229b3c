/// <summary>
/// FS m.
/// </summary>
public class FSM{
	/// <summary>
	/// The sm main.
	/// </summary>
	private static ESM smMain;
	/// <summary>
	/// The sm vice.
	/// </summary>
	private static ESM smVice;
	/// <summary>
	/// The sm last main.
	/// </summary>
	private static ESM smLastMain;
	/// <summary>
	/// The sm last vice.
	/// </summary>
	private static ESM smLastVice;

	/// <summary>
	/// The bn um.
	/// 刷新怪物数
	/// </summary>
	public static byte bNum;
	/// <summary>
	/// master
	/// </summary>
	public static byte bHero;
	/// <summary>
	/// 结束游戏
	/// </summary>
	public static bool isOver;

	/// <summary>
	/// Changes the state of the main.
	/// </summary>
	/// <param name="sm">Sm.</param>
	public static void ChangeMainState(ESM sm){
		smLastMain = smMain;
		smMain = sm;
	}

	/// <summary>
	/// Changes the state of the vice.
	/// </summary>
	/// <param name="sm">Sm.</param>
	public static void ChangeViceState(ESM sm){
		smLastVice = smVice;
		smVice = sm;
	}

	/// <summary>
	/// Backs the state of the vice.
	/// </summary>
	public static void BackViceState(){
		smVice = smLastVice;	
	}

	/// <summary>
	/// SM main.
	/// </summary>
	/// <value>The Main.</value>
	public static ESM SMMain{
		get{
			return smMain;	
		}
	}
	
	/// <summary>
	/// SM vice.
	/// </summary>
	/// <value>The Main.</value>
	public static ESM SMVice{
		get{
			return smVice;	
		}
	}

}
