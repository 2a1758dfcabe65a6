// Stand-in for the AWS push-notification SDK (Cognito credentials and the SNS client) and the
// device's GCM push registration, used by src/SNSUtil.cs. No request leaves the machine: the
// stand-in makes endpoint and subscription ARNs from the requests, keeps the live endpoints in a
// static set and records every call with Player.Report("sns", ...). Callbacks are answered at once.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        private static readonly Dictionary<string, RegionEndpoint> regions = new Dictionary<string, RegionEndpoint>();

        public static readonly RegionEndpoint USEast1 = GetBySystemName("us-east-1");

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            RegionEndpoint region;
            if (!regions.TryGetValue(systemName, out region))
            {
                region = new RegionEndpoint(systemName);
                regions[systemName] = region;
            }
            return region;
        }

        public override string ToString()
        {
            return SystemName;
        }
    }

    public static class UnityInitializer
    {
        // Attaches the SDK to the object it runs its callbacks from.
        public static void AttachToGameObject(GameObject gameObject)
        {
            Player.Report("sns", "sdk attached to " + (gameObject == null ? "(none)" : gameObject.name));
        }
    }

    internal static class StandInHash
    {
        // A short hex digest that stays the same from run to run.
        public static string Of(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return Convert.ToHexString(digest, 0, 8).ToLowerInvariant();
            }
        }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        // Null when the call succeeded.
        public Exception Exception { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region;
        }

        public string IdentityPoolId { get; private set; }
        public RegionEndpoint Region { get; private set; }
    }
}

namespace Amazon.SimpleNotificationService.Model
{
    public class CreatePlatformEndpointRequest
    {
        public string Token { get; set; }
        public string PlatformApplicationArn { get; set; }
    }

    public class CreatePlatformEndpointResponse
    {
        public string EndpointArn { get; set; }
    }

    public class SubscribeRequest
    {
        public string TopicArn { get; set; }
        public string Protocol { get; set; }
        public string Endpoint { get; set; }
    }

    public class SubscribeResponse
    {
        public string SubscriptionArn { get; set; }
    }

    public class DeleteEndpointRequest
    {
        public string EndpointArn { get; set; }
    }

    public class DeleteEndpointResponse
    {
    }
}

namespace Amazon.SimpleNotificationService
{
    using Amazon.Runtime;
    using Amazon.SimpleNotificationService.Model;

    public interface IAmazonSimpleNotificationService
    {
        void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request,
            AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback);

        void SubscribeAsync(string topicArn, string protocol, string endpoint,
            AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback);

        void DeleteEndpointAsync(DeleteEndpointRequest request,
            AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback);
    }

    public class AmazonSimpleNotificationServiceClient : IAmazonSimpleNotificationService
    {
        // Endpoint ARNs created and not yet deleted, shared by all clients as the service would.
        public static readonly HashSet<string> LiveEndpoints = new HashSet<string>();

        public AmazonSimpleNotificationServiceClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Credentials = credentials;
            Region = region;
        }

        public AWSCredentials Credentials { get; private set; }
        public RegionEndpoint Region { get; private set; }

        // Same token and application give the same endpoint again, as the service does.
        public void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request,
            AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback)
        {
            CreatePlatformEndpointResponse response = null;
            Exception error = null;
            if (string.IsNullOrEmpty(request.Token) || string.IsNullOrEmpty(request.PlatformApplicationArn))
            {
                // Errors come as a plain ArgumentException here, and as InvalidOperationException
                // in Subscribe and Delete, with the service's error name in the message. The SDK
                // raises its own service exception types instead.
                error = new ArgumentException("InvalidParameter: Token and PlatformApplicationArn are required");
                Player.Report("sns", "create endpoint failed: " + error.Message);
            }
            else
            {
                string arn = string.Format("arn:standin:sns:{0}:endpoint/{1}/{2}", Region.SystemName,
                    request.PlatformApplicationArn, StandInHash.Of(request.Token));
                LiveEndpoints.Add(arn);
                response = new CreatePlatformEndpointResponse { EndpointArn = arn };
                Player.Report("sns", "create endpoint " + arn);
            }
            // The callback runs before this method returns. The AWS SDK for Unity sends the
            // request in the background and calls back later on the main thread.
            if (callback != null)
            {
                callback(new AmazonServiceResult<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse>(request, response, error));
            }
        }

        public void SubscribeAsync(string topicArn, string protocol, string endpoint,
            AmazonServiceCallback<SubscribeRequest, SubscribeResponse> callback)
        {
            var request = new SubscribeRequest { TopicArn = topicArn, Protocol = protocol, Endpoint = endpoint };
            SubscribeResponse response = null;
            Exception error = null;
            if (protocol == "application" && !LiveEndpoints.Contains(endpoint))
            {
                error = new InvalidOperationException("NotFound: no endpoint " + endpoint);
                Player.Report("sns", "subscribe failed: " + error.Message);
            }
            else
            {
                string arn = topicArn + ":" + StandInHash.Of(protocol + "|" + endpoint);
                response = new SubscribeResponse { SubscriptionArn = arn };
                Player.Report("sns", string.Format("subscribe {0} {1} to {2} as {3}", protocol, endpoint, topicArn, arn));
            }
            if (callback != null)
            {
                callback(new AmazonServiceResult<SubscribeRequest, SubscribeResponse>(request, response, error));
            }
        }

        public void DeleteEndpointAsync(DeleteEndpointRequest request,
            AmazonServiceCallback<DeleteEndpointRequest, DeleteEndpointResponse> callback)
        {
            DeleteEndpointResponse response = null;
            Exception error = null;
            if (LiveEndpoints.Remove(request.EndpointArn ?? string.Empty))
            {
                response = new DeleteEndpointResponse();
                Player.Report("sns", "delete endpoint " + request.EndpointArn);
            }
            else
            {
                error = new InvalidOperationException("NotFound: no endpoint " + request.EndpointArn);
                Player.Report("sns", "delete endpoint failed: " + error.Message);
            }
            if (callback != null)
            {
                callback(new AmazonServiceResult<DeleteEndpointRequest, DeleteEndpointResponse>(request, response, error));
            }
        }
    }
}

// The device's push registration: a token made from the sender ids and this machine.
public static class GCM
{
    public static void Register(Action<string> onRegistered, params string[] senderIds)
    {
        string token = null;
        if (senderIds != null && senderIds.Length > 0)
        {
            token = "gcm-" + Amazon.StandInHash.Of(string.Join(",", senderIds) + "|" + Environment.MachineName);
            Player.Report("sns", string.Format("gcm register senders={0} token={1}", string.Join(",", senderIds), token));
        }
        else
        {
            Player.Report("sns", "gcm register failed: no sender ids");
        }
        if (onRegistered != null)
        {
            onRegistered(token);
        }
    }
}
