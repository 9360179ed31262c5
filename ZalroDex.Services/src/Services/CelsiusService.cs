/*
 * Fetches sensor temperatures from a web API one request at a time. GetTemperature queues each
 * request and starts a download only when the shared client is idle. Every completion, successful
 * or failed, starts the next queued request, so the queue drains in arrival order. A successful
 * reply is read as JSON, converted from Celsius to Fahrenheit and passed to the caller's callback
 * together with the sensor id.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ZalroDex.Common.Utilities;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
	[ExportService( App.CurrentViewMode, typeof( ServiceInterfaces.ICelsiusService ) )]
	public class CelsiusService : ServiceInterfaces.ICelsiusService
	{
		/// <summary>
		/// One client serves all requests; its IsBusy flag decides whether a new request starts now
		/// or waits in _queuedSensorIds.
		/// </summary>
		private readonly WebClient _temperatureClient;

		/// <summary>
		/// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
		/// every address this service uses; null keeps them as written.
		/// </summary>
		public static string ServerAddress { get; set; }

		private const string CelsiusUrl = "http://celci.us/api/v1/public/latest?username={0}&id={1}";

		private readonly Queue<QueueObject> _queuedSensorIds;

		public CelsiusService()
		{
			_temperatureClient = new CustomWebClient();
			_temperatureClient.DownloadStringCompleted += GetTemperatureCompleted;
			_queuedSensorIds = new Queue<QueueObject>();
		}

		public void GetTemperature( string userId, string sensorId, Action< string, double > callback )
		{
			_queuedSensorIds.Enqueue( new QueueObject( userId, sensorId, callback ) );
			if ( !_temperatureClient.IsBusy )
			{
				StartTempCall();
			}
		}

		private void StartTempCall()
		{
			var queeueObject = _queuedSensorIds.Dequeue();
			var userId = queeueObject.UserId;
			var sensorId = queeueObject.SensorId;
			var callbackFunction = queeueObject.Callback;
			// Wraps the caller's two-argument callback so the completion handler, which only sees
			// UserState, can still report which sensor the value belongs to.
			Action< double > callback = d => callbackFunction( sensorId, d );
			_temperatureClient.DownloadStringAsync( new Uri( ServerAddresses.Apply( ServerAddress, string.Format( CelsiusUrl, userId, sensorId ) ), UriKind.Absolute ), callback );
		}

		private void GetTemperatureCompleted( object sender, DownloadStringCompletedEventArgs e )
		{
			var callback = ( Action< double > )e.UserState;
			// On a failed download the caller's callback is never invoked, but the queue still
			// advances so one bad sensor does not hold up the rest.
			if (e.Error != null)
			{
				if ( _queuedSensorIds.Count > 0 )
				{
					StartTempCall();
				}
				return;
			}

			try
			{
				var json = JObject.Parse( e.Result );
				// Only the first entry of the data array is read; an empty array or a missing
				// field throws, lands in the catch below and skips the callback.
				var data = ( JArray )json["data"];
				JToken data0 = data[0];
				JValue temperature = ( JValue )data0["temperature"];
				double celsius = Convert.ToDouble( temperature.Value );
				// Example: 20 Celsius gives 20 * 1.8 + 32 = 68, and this Fahrenheit value is what
				// the callback receives.
				double fahrenheit = celsius * 1.8 + 32;
				callback( fahrenheit );
			}
			catch ( Exception )
			{
				//ignore malformed responses
			}

			if ( _queuedSensorIds.Count > 0 )
			{
				StartTempCall();
			}
		}

		private class QueueObject
		{
			public readonly string UserId;
			public readonly string SensorId;
			public readonly Action<string, double> Callback;

			public QueueObject(string userId, string sensorId, Action<string, double> callback)
			{
				UserId = userId;
				SensorId = sensorId;
				Callback = callback;
			}
		}
	}
}
