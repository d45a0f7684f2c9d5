/*
 * V2 types reuse the V1 shapes: most add nothing to their V1 base, while
 * CheckEmailActivationRequestV2 adds an activation code to the email, program and language fields.
 */
using Newtonsoft.Json;
using V1 = IxvaNia.V1;

namespace IxvaNia.V2;

public class FeedbackRequestV2 : V1.FeedbackRequest
{
}

public class FeedbackResponseV2 : V1.FeedbackResponse
{
}

public class AnalyticsRequestV2 : V1.AnalyticsRequest
{
}

public class AnalyticsResponseV2 : V1.AnalyticsResponse
{
}

public class ActivationRequestV2 : V1.ActivationRequest
{
    public ActivationRequestV2(string email, string programId, string language) : base(email, programId, language)
    {
    }
}

public class CheckEmailActivationRequestV2 : V1.ActivationRequest
{
    /// <summary>
    /// The activation code comes second, before programId, unlike the base constructor's order.
    /// </summary>
    public CheckEmailActivationRequestV2(string email, string activationCode, string programId, string language) : base(email, programId, language)
    {
        ActivationCode = activationCode;
    }

    [JsonProperty("activation_code")]
    public string ActivationCode { get; set; }
}
