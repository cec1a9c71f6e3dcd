using System.Collections.Generic;
using System.Net;
using AftermathClient.Business;
using Newtonsoft.Json;
using RestSharp;

namespace AftermathClient.HelperClasses
{
    /// <summary>
    /// Every call the client makes to the service's REST API. The subscriber's token goes in the
    /// "token" header; bodies and answers are JSON.
    /// </summary>
    public static class DataAccess
    {
        /// <summary>
        /// Log in: StatusCode OK with the token and subscriber id, else the service's message.
        /// </summary>
        public static SubscriberInfo GetSubsciberInfo(string username, string password)
        {
            return ReadSubscriberInfo(Send("login", Method.POST, new { Email = username, Password = password }, null));
        }

        /// <summary>
        /// Sign up: answers as a log in does, with the new subscriber's id and token.
        /// </summary>
        public static SubscriberInfo PostNewSubscriber(NewSubscriber newSubscriber)
        {
            return ReadSubscriberInfo(Send("subscribers", Method.POST, newSubscriber, null));
        }

        /// <summary>
        /// The logged-in subscriber with its children, or null when the call fails.
        /// </summary>
        public static SubscriberRoot GetSubsciberUserData()
        {
            IRestResponse response = Send("subscriber", Method.GET, null, SubscriberToken());
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            SubscriberRoot root = JsonConvert.DeserializeObject<SubscriberRoot>(response.Content);
            root.HttpStatusCode = response.StatusCode;
            root.Token = SubscriberToken();
            return root;
        }

        public static IRestResponse PostNewChildData(User2 child, ref string customerId)
        {
            IRestResponse response = Send("users", Method.POST, child, SubscriberToken());
            if (response.StatusCode == HttpStatusCode.OK)
            {
                customerId = JsonConvert.DeserializeObject<User2>(response.Content).id;
            }
            return response;
        }

        public static User2 GetSingleUserData(string id, string token, LoggedOnUser currentLoggedOnUser)
        {
            IRestResponse response = Send("users/" + id, Method.GET, null, token);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<User2>(response.Content);
        }

        public static IRestResponse PutChildData(User2 child, LoggedOnUser currentLoggedOnUser)
        {
            return Send("users/" + child.id, Method.PUT, child, currentLoggedOnUser.Token);
        }

        /// <summary>
        /// Replaces the child's restricted sites with the list.
        /// </summary>
        public static IRestResponse PostBlacklist(string userId, List<Blacklist> list)
        {
            return Send("users/" + userId + "/blacklist", Method.POST, list, SubscriberToken());
        }

        /// <summary>
        /// Links the Windows account to the child.
        /// </summary>
        public static IRestResponse PostNewMachine(string userId, ActiveDirectoryUser adUser)
        {
            Machine machine = new Machine { MachineID = adUser.MachineGuid, MachineUserID = adUser.Sid, UserID = userId };
            return Send("machines", Method.POST, machine, SubscriberToken());
        }

        /// <summary>
        /// Moves the Windows account already linked to another child to the selected child.
        /// </summary>
        public static IRestResponse PutMachine(User selectedUser, AftermathCombinedUser combinedUser)
        {
            Machine machine = new Machine { id = combinedUser.AlreadyRegisteredUserRestricionId, UserID = selectedUser.user.id };
            return Send("machines/" + machine.id, Method.PUT, machine, SubscriberToken());
        }

        public static IRestResponse DeleteMachine(string machineId)
        {
            return Send("machines/" + machineId, Method.DELETE, null, SubscriberToken());
        }

        public static IRestResponse PostError(AftermathErrorLog log)
        {
            return Send("errors", Method.POST, log, SubscriberToken());
        }

        private static string SubscriberToken()
        {
            return GlobalVariables.SubscriberInfo == null ? null : GlobalVariables.SubscriberInfo.Token;
        }

        private static IRestResponse Send(string resource, Method method, object body, string token)
        {
            RestRequest request = new RestRequest(resource, method);
            if (token != null)
            {
                request.AddHeader("token", token);
            }
            if (body != null)
            {
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }
            return CommonRoutines.GetRestClient().Execute(request);
        }

        private static SubscriberInfo ReadSubscriberInfo(IRestResponse response)
        {
            SubscriberInfo info = new SubscriberInfo();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                info = JsonConvert.DeserializeObject<SubscriberInfo>(response.Content);
            }
            else
            {
                // the service's own message, or why it could not be reached
                info.ErrorMessage = string.IsNullOrEmpty(response.Content) ? response.ErrorMessage : response.Content;
            }
            info.StatusCode = response.StatusCode;
            return info;
        }
    }
}
