/*
 * Mirrors Google Play services result types: a Result exposes its Status, and a ResultCallback
 * receives a Result.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public interface Result {
		Status getStatus();
	}

	public interface ResultCallback<R> where R : Result {
		void onResult(R result);
	}
}
