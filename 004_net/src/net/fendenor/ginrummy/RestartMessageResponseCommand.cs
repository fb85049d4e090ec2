/*
 * Saves when the server is expected to restart, as an absolute local time in PlayerPrefs under
 * 'ServerRestartTime'.
 */
using System;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class RestartMessageResponseCommand : Command
    {
        [Inject]
        public RestartMessageResponse response { get; set; }

        public override void Execute()
		{
			this.StoreRestartTime();
		}

		private void StoreRestartTime()
		{
            int remainingSeconds = CalculateRemainingSeconds();

			// A restart more than 7 seconds in the past is not stored, and any value saved earlier
			// is kept.
			if(remainingSeconds <= -8) 
				return;
			
            DateTime estimatedAbsoluteEndTime = DateTime.Now.AddSeconds(remainingSeconds);
            // Stored as total seconds since DateTime.MinValue, in string form. For example, 120
            // remaining seconds gives the current local time plus two minutes, expressed in that
            // unit.
            double secondsSinceMinValue = estimatedAbsoluteEndTime.Subtract(DateTime.MinValue).TotalSeconds; 

            PlayerPrefs.SetString( "ServerRestartTime", secondsSinceMinValue.ToString() );
		}

        private int CalculateRemainingSeconds()
        {
            // A positive remainingSeconds is used as it is. Otherwise the 'time' string is read as
            // minutes, with an unparsable value counting as 0, and converted to seconds before the
            // response computes the remainder.
            if (response.parameters.remainingSeconds > 0)
            {
                return response.parameters.remainingSeconds;
            }

            int parameterTimeAsInt = 0;
            int.TryParse(response.parameters.time, out parameterTimeAsInt);
            return response.CalculateRemainingSeconds(parameterTimeAsInt*60);
        }
	}
}
