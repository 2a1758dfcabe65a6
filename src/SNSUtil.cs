/*
 * Registers the device for push notifications through GCM and Amazon SNS. On start, non-standalone
 * builds request a registration id, create an SNS platform endpoint for it, then subscribe that
 * endpoint to the all-players topic. Each step runs inside the previous step's asynchronous
 * callback. Credentials come from a Cognito identity pool and, like the SNS client, are created on
 * first use and reused. The endpoint ARN kept from registration is what UnregisterDevice deletes.
 */
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;
using System;

public class SNSUtil : MonoBehaviour
{

    /// <summary>
    /// Set only after the endpoint is created successfully; until then it stays empty, which makes
    /// UnregisterDevice do nothing.
    /// </summary>
    string _endpointArn;
    string _allSubscriptionArn;
    string deviceToken;
    int count;

    /*
     * Add your Cognito Identity Pool Id below.
     */
    private string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";

    /*
     * Add your SNS Platform Application Arn below.
     */
    private string AndroidPlatformApplicationArn = "YOUR_ANDROID_PLATFORM_APPLICATION_ARN";
    private string iOSPlatformApplicationArn = "YOUR_IOS_PLATFORM_APPLICATION_ARN";
    /*
     * Add your Google Console Project Number below. This is required to know
     * where to send the notification for android.
     */
    private string GoogleConsoleProjectId = "YOUR_GOOGLE_PROJECT_NUMBER";

    // Define SNS Topic names here
    private string topicAllArn = "YOUR_TOPIC_ALL_ARN";
    private string topicFreeArn = "YOUR_TOPIC_FREE_ARN";
    private string topicFullArn = "YOUR_TOPIC_FULL_ARN";

    /// <summary>
    /// Regions are kept as system-name strings and turned into RegionEndpoint values by the
    /// properties below on each access.
    /// </summary>
    private string CognitoIdentityRegion = RegionEndpoint.USEast1.SystemName;
    private string SNSRegion = RegionEndpoint.USEast1.SystemName;

    private RegionEndpoint _CognitoIdentityRegion
    {
        get { return RegionEndpoint.GetBySystemName(CognitoIdentityRegion); }
    }

    private RegionEndpoint _SNSRegion
    {
        get { return RegionEndpoint.GetBySystemName(SNSRegion); }
    }

    void Start()
    {
        // The AWS SDK for Unity needs this attached to a GameObject before its asynchronous
        // clients are used, so it comes before registration.
        UnityInitializer.AttachToGameObject(this.gameObject);

        if(!FaceOffEnvironment.IsStandalone)
        {
            RegisterDevice();
        }
    }

    private AWSCredentials _credentials;
    private AWSCredentials Credentials
    {
        get
        {
            // Created on first access and reused, so every SNS call shares one credentials object.
            if (_credentials == null)
                _credentials = new CognitoAWSCredentials(IdentityPoolId, _CognitoIdentityRegion);
            return _credentials;
        }
    }

    private IAmazonSimpleNotificationService _snsClient;
    private IAmazonSimpleNotificationService SnsClient
    {
        get
        {
            if (_snsClient == null)
            {
                _snsClient = new AmazonSimpleNotificationServiceClient(Credentials, _SNSRegion);
            }
            return _snsClient;
        }
    }

    public void RegisterDevice()
    {
        // Without a sender id, GCM registration has no project to target, so registration stops
        // here.
        if (string.IsNullOrEmpty(GoogleConsoleProjectId))
        {
            Debug.Log("sender id is null");
            return;
        }

        // Fetches the device token from GCM.
        GCM.Register((regId) =>
        {            
            // A null or empty id ends the chain with only a log line; nothing retries.
            if (string.IsNullOrEmpty(regId))
            {
                Debug.Log("Failed to get the registration id");
                return;
            }
            Debug.Log(string.Format("Your registration Id is = {0}", regId));

            // creates an endpoint for device if it has not been done before
            SnsClient.CreatePlatformEndpointAsync(new CreatePlatformEndpointRequest() { Token = regId, PlatformApplicationArn = AndroidPlatformApplicationArn },
            (resultObject) =>
            {
                // Endpoint creation always uses the Android application ARN; on failure the
                // exception is dropped and no subscription is attempted.
                if (resultObject.Exception == null)
                {
                    var createEndpointResponse = resultObject.Response;
                    _endpointArn = createEndpointResponse.EndpointArn;

                    Debug.Log(string.Format("Platform endpoint arn is = {0}", createEndpointResponse.EndpointArn));

                    // The protocol application delivers topic messages to the platform endpoint
                    // just created.
                    SnsClient.SubscribeAsync(topicAllArn, "application", _endpointArn,
                    (subscribeResultObject) => {
                        // A failed subscription is ignored, leaving the subscription ARN unset.
                        if (subscribeResultObject.Exception == null)
                        {
                            var subscribeResponse = subscribeResultObject.Response;
                            _allSubscriptionArn = subscribeResponse.SubscriptionArn;
                            Debug.Log(string.Format("Topic subscriptionArn = {0}", subscribeResponse.SubscriptionArn));
                        }
                    });
                }
            });
        }, senderIds: new string[] { GoogleConsoleProjectId });
    }

    void CheckForDeviceToken()
    {
    }

    public void UnregisterDevice()
    {
        // Skipped when registration never finished; a failed delete is neither logged nor retried.
        if (!string.IsNullOrEmpty(_endpointArn))
        {
            SnsClient.DeleteEndpointAsync(new DeleteEndpointRequest() { EndpointArn = _endpointArn },
                resultObject => {
                    if (resultObject.Exception == null)
                    {
                        Debug.Log("Deleted the endpoint. You will not get any new notifications");
                    }
                });
        }
    }
}
