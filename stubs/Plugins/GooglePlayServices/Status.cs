/*
 * Stand-in for Google Play services (com.google.android.gms.common.api.Status): the status that
 * the game's Result interface (src/Com/Google/Android/Gms/Common/Api/Result.cs) hands out.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public class Status {
	}
}
