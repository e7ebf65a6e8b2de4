// Stand-in for the IGAWorks analytics plug-in for Android (IgaworksUnityAOS: Common, Adbrix, LiveOps).
// Not the real plug-in: a plain .NET replacement written from the game's calls. Nothing is sent:
// each call is logged.
using UnityEngine;

namespace IgaworksUnityAOS
{
    public class IgaworksUnityPluginAOS
    {
        static void Record(string call, params object[] args)
        {
            Debug.Log("IgaworksUnityPluginAOS." + call + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>
        /// Nothing is set up here, so calls made before InitPlugin behave the same as after it; the
        /// real plug-in initializes its native Android library in this call.
        /// </summary>
        public static void InitPlugin() { Record("InitPlugin"); }

        public class Common
        {
            public static void startSession() { Record("Common.startSession"); }
            public static void endSession() { Record("Common.endSession"); }
            public static void setUserId(string userId) { Record("Common.setUserId", userId); }
        }

        public class Adbrix
        {
            public static void retention(string activityName) { Record("Adbrix.retention", activityName); }
            public static void retention(string activityName, string subActivityName) { Record("Adbrix.retention", activityName, subActivityName); }
            public static void firstTimeExperience(string activityName) { Record("Adbrix.firstTimeExperience", activityName); }
            public static void firstTimeExperience(string activityName, string subActivityName) { Record("Adbrix.firstTimeExperience", activityName, subActivityName); }

            public static void purchase(string orderId, string productId, string productName, double price, int quantity, string currency, string category)
            {
                Record("Adbrix.purchase", orderId, productId, productName, price, quantity, currency, category);
            }
        }

        public class LiveOps
        {
            public static void initialize(string senderId) { Record("LiveOps.initialize", senderId); }
            public static void resume() { Record("LiveOps.resume"); }
            public static void setNotificationIconStyle(string smallIcon, string largeIcon, string color) { Record("LiveOps.setNotificationIconStyle", smallIcon, largeIcon, color); }
            public static void setTargetingData(string userGroup, bool userData) { Record("LiveOps.setTargetingData", userGroup, userData); }
            public static void setTargetingData(string userGroup, int userData) { Record("LiveOps.setTargetingData", userGroup, userData); }
            public static void setTargetingData(string userGroup, long userData) { Record("LiveOps.setTargetingData", userGroup, userData); }
            public static void setTargetingData(string userGroup, float userData) { Record("LiveOps.setTargetingData", userGroup, userData); }
            public static void setTargetingData(string userGroup, string userData) { Record("LiveOps.setTargetingData", userGroup, userData); }
            public static void flushTargetingData() { Record("LiveOps.flushTargetingData"); }
            public static void enableService(bool enable) { Record("LiveOps.enableService", enable); }
        }
    }
}
