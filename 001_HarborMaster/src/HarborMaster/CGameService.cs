/*
 * Declares the game service contract. A service can be reinitialised, is updated with elapsed time
 * and creates requests. Each request can sign in, send game data, ask for a foreign harbor or keep
 * the session alive, and it reports results through the IAsyncRequest callbacks.
 */
using Dralavia;
using Dralavia.Logging;

using SimpleJSON;

using HarborMaster.Generals;
using Dralavia.Utils;
using UnityEngine;
using CCMonoBehaviour;

using Ms = SimpleJSON;


namespace HarborMaster
{
    public enum EGameServiceType
    {
        LOCAL = 0,
        HTTP
    }

    public enum EGameServiceState
    {
        /// <summary>
        /// DISABLED is -1, so PRE_SIGN_IN is 0 and the later states follow in declaration order.
        /// </summary>
        DISABLED = -1,
        PRE_SIGN_IN = 0,
        SIGNING_IN,
        PLAYING,
        VISITING,
        PREPARING_LOGGING_OUT,
        LOGGING_OUT,
        COMPLETING_LOGOUT
    }

    public enum EGameServiceErrorLevel
    {
        IGNORE,
        NOTIFY_USER,
        /// <summary>
        /// NONFATAL is an alias of NOTIFY_USER; both have value 1 and compare equal.
        /// </summary>
        NONFATAL = NOTIFY_USER,
        RELOGIN,
        FATAL
    }

    public interface IGameService
    {
        void ReInit();
        void Update(float _timeElapsed);
        IGameServiceRequest CreateRequest();
    }

    public interface IGameServiceRequest : IAsyncRequest
    {
        void SignIn();
        void UpdateGameData(Ms.JSONNode _data);
        void RequestForeignHarbor(Ms.JSONNode _data);
        void KeepAlive();
    }
}
