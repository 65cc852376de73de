/*
 * Backend manager that makes no network calls. Each request schedules a callback through
 * CTweenUtils.CallDelayed; the callback builds a fixed response and fires the same delegate the
 * base class exposes for that request. Listeners are therefore notified from the scheduled
 * callback rather than inside the request call. CBackendServicesManager.AddManager registers this
 * class when backend services are disabled.
 */
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
    //============================================================
	/// <summary>
	/// Stand-in server connection manager that answers all requests with local test data
	/// </summary>
	//============================================================
	public class CBackendServicesManagerDummy : CBackendServicesManager
	{
		//==========================================================
		//==========================================================
		public CBackendServicesManagerDummy() : base()
        {
		}

		//==========================================================
		//==========================================================
		public override void ReInit()
		{
			base.ReInit();

        }

        //==========================================================
        //==========================================================
        public override void RequestServiceLocation()
        {
            CTweenUtils.CallDelayed(delegate{
                // Answers with CRGlobals.GAME_SERVICES_BASEURL, the same URL that OnAddManager
                // already set.
                CRequestServiceLocationResponse _response = new CRequestServiceLocationResponse(false, CRGlobals.GAME_SERVICES_BASEURL);
                this.delegateServiceLocationResponse.fire(_response);
            });
        }

        //==========================================================
        //==========================================================
        public override void RequestUserInfo(CRequestUserInfoParams _params)
        {
			
			CTweenUtils.CallDelayed(delegate {
				CSerializedUserInfo _info = new CSerializedUserInfo();
                _info.userId = "666";
				_info.imageUrl = "https://avatars.example/img/avatar/avatar_79.jpg";
				_info.sessionId = "0"; // this is to prevent showing of session lost popup in overlay UPSESSIONLOST
				// Anonymous requests get no portalId or username, so those fields keep
				// CSerializedUserInfo's defaults.
				if( !_params.IsAnonymousRequest() )
				{
					_info.portalId = "666";
					_info.username = "TestUser";
				}

				// Payment items come from CPaymentItemsInfo.CreateDebugTestData, so every
				// user-info response carries the same items.
				_info.paymentItems = CPaymentItemsInfo.CreateDebugTestData();
				var _response = new CRequestUserInfoResponse( _info  );
				this.delegateUserInfoResponse.fire( _response );
            } );
        }

		//==========================================================
		//==========================================================
		public override void RequestMobileLinkAccount( CRequestUserInfoParams _params )
		{
			// Link and delete both answer with a plain COkResponse; the params are not read.
			CTweenUtils.CallDelayed( delegate
			{
				var _response = new COkResponse();
				this.delegateMobileLinkAccountResponse.fire( _response );
			} );
		}

		//==========================================================
		//==========================================================
		public override void RequestMobileDeleteAccount()
		{
			CTweenUtils.CallDelayed( delegate
			{
                var _response = new COkResponse();
				this.delegateMobileDeleteAccountResponse.fire( _response );
			} );
		}

		//==========================================================
		//==========================================================
		public override void RequestPremiumPackageList()
		{
			CTweenUtils.CallDelayed( delegate
			{
				// A fixed one-element JSON array is parsed on every request inside the scheduled
				// callback, so any parse error surfaces there and not in the caller.
				var json = JSON.Parse( @"[
	{
		""_id"":12,
		""begin"":{
			""sec"":0,
			""usec"":485000
		},
		""end"":{
			""sec"":-1,
			""usec"":0
		},
		""title"":""Starterpaket"",
		""desc"":""Tolles Starterpaket"",
		""items"":{
			""dummy"":""null"",
			""30"":{
				""et"":1,
				""i"":607,
				""e"":{
					""i"":607,
					""s"":1
				}
			},
			""31"":{
				""et"":5,
				""i"":3022,
				""e"":{
					""i"":3022,
					""lvl"":0,
					""lv"":0
				}
			},
			""32"":{
				""et"":2,
				""i"":5004,
				""e"":{
					""i"":5004,
					""c"":5
				}
			},
			""33"":{
				""et"":4,
				""i"":-1,
				""e"":{
					""a"":500,
					""s"":-1,
					""t"":0
				}
			},
			""34"":{
				""et"":3,
				""i"":11000002,
				""e"":{
					""i"":11000002,
					""c"":1
				}
			}
		},
		""price"":99,
		""discount"":50,
		""max"":1,
		""lang"":""ger"",
		""enabled"":1
	}
]" );
				delegatePremiumPackageListResponse.fire( new CRequestPremiumPackageListResponse( json ) );
			} );
		}

        //==========================================================
        //==========================================================
        public override void RequestNews(System.Action<JSONNode> _OnNews)
        {
            CTweenUtils.CallDelayed(delegate
            {
                // A null callback is skipped; otherwise it receives an empty JSON array.
                if( _OnNews != null ) _OnNews( JSON.Parse( @"[]" ) );
            } );
        }

    } // class CBackendServicesManagerDummy
}
