using System.Linq;

namespace TELVOVIO.Engine
{
	/// <summary>
	/// ExecuteTask does the work; FinalizeTask then handles callbacks and GameObject cleanup.
	/// </summary>
	public interface AsyncTask {

		/**
		 * Perform the task that have to be managed asynchronously.
		 * Place here the update loop from the doInBackground of Android AsyncTask.
		 */
		void ExecuteTask();

		/**
		 * This method will be called as a [[PostExecuteAction]].
		 * It should perform all the GameObject related task needed at the completion of the task.
		 * This includes callback invoking and GameObject destruction.
		 */
		void FinalizeTask();
	}
}
