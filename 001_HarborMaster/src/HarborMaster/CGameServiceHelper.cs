/*
 * Validates a serialized game-state JSON snapshot for internal consistency, and turns game-service
 * error responses into state changes, dialogs and log entries. EnsureUpdateGameDataConsistency
 * walks the "k" KPI list and cross-checks each ZONE_UNLOCKED, WISH_ACTION_STARTED and
 * WISH_ACTION_CLAIMED entry against the "h", "wlk", "cha", "b" and "p" arrays using the private
 * Find helpers. It then checks the "UWP" link of every character whose "i" is not -1, and throws
 * GameDataConsistencyException carrying the original node at the first violation.
 * HandleErrorResponse normalizes a response with ConvertToErrorResponse, may override the caller's
 * error level based on the code, may disable CGameServiceManager, and then hands off to
 * ReportErrorResponse. ReportErrorResponse logs the error and shows an exclusive dialog whose
 * confirm callbacks reload the game, open the store page or request user info again. HTTPLogError
 * queues a remote log entry independently of the rest.
 */
namespace HarborMaster {
    using System;
    using System.Collections.Generic;

    using SimpleJSON;

    using Dralavia.Logging;

    using UnityEngine;

    /// <summary>
    /// Has no fields, so nothing is shared between calls; all effects go through the singleton
    /// managers it calls into or through thrown exceptions.
    /// </summary>
    public static class CGameServiceHelper {
        /// <summary>
        /// Throws at the first rule that fails and returns normally only when every rule holds; an
        /// empty "k" list skips straight to the character pass at the end.
        /// </summary>
        public static void EnsureUpdateGameDataConsistency(JSONNode _node) {
            // Reparses the node's serialized text so all lookups run on a separate SimpleJSON
            // tree, while the untouched _node is what each exception carries.
            JSONNode json = JSON.Parse(_node.ToString());
            for (int i = 0; i < json["k"].Count; ++i) {
                JSONNode kpi = json["k"][i];

                // Each KPI is dispatched on its "t" type; KPIs of any other type get no checks.
                if (kpi["t"].AsInt == (int) KPI.EKPIType.ZONE_UNLOCKED) {
                    // For example, a ZONE_UNLOCKED KPI whose "d" holds "u" 7 passes only if 7
                    // appears in the "z" array of the first "h" entry.
                    int iExpandAreaUid = kpi["d"]["u"].AsInt;

                    // Only the first element of "h" is searched, so zones listed under later "h"
                    // entries do not satisfy the check.
                    JSONArray zones = json["h"][0]["z"].AsArray;
                    bool zoneFound = false;
                    for (int j = 0; j < zones.Count; ++j) {
                        int zoneUid = zones[j].AsInt;
                        if (zoneUid == iExpandAreaUid) {
                            zoneFound = true;
                            break;
                        }
                    }
                    if (!zoneFound) {
                        throw new GameDataConsistencyException(
                            "Unlocked expansion zone " + iExpandAreaUid + " but not serialized correctly in: " + zones.ToString(),
                            _node);
                    }
                } else if (kpi["t"].AsInt == (Int32) KPI.EKPIType.WISH_ACTION_STARTED) {
                    int wishlinkUID = kpi["d"]["wlk"].AsInt;
                    // Optional KPI fields that are absent from "d" become -1, because SimpleJSON
                    // reads a missing key as 0 through AsInt, and reading them directly would make
                    // an absent field look like uid 0.
                    int humanUID = kpi["d"]["c"] == null ? -1 : kpi["d"]["c"].AsInt;
                    int horseUID = kpi["d"]["h"] == null ? -1 : kpi["d"]["h"].AsInt;
                    int buildingUID = kpi["d"]["b"] == null ? -1 : kpi["d"]["b"].AsInt;
                    int humanSlotIdx = kpi["d"]["cs"] == null ? -1 : kpi["d"]["cs"].AsInt;
                    int horseSlotIdx = kpi["d"]["hs"] == null ? -1 : kpi["d"]["hs"].AsInt;

                    // A started action that already has a WISH_ACTION_CLAIMED KPI for the same
                    // "wlk" anywhere in "k" is skipped here, because the claimed branch demands
                    // the opposite state (wishlink deleted, links cleared), so both sets of checks
                    // could never pass together.
                    if (FindWishActionKPIInJSONArray(json["k"], wishlinkUID, KPI.EKPIType.WISH_ACTION_CLAIMED) != null) {
                        continue;
                    }

                    // From here on, the wishlink must exist in "wlk", matched on its "u" uid.
                    JSONNode wlk = FindEntityInJSONArray(json["wlk"], wishlinkUID);
                    if (wlk == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_STARTED but the wlk is missing with uid " + wishlinkUID,
                            _node);
                    }

                    // Character present
                    if (humanUID > -1) {
                        // A wishlink with no "c" maps to -2, which can never equal a present
                        // humanUID (always 0 or more inside this block), so a missing field fails
                        // the match.
                        int wlkCharUid = (wlk["c"] == null ? -2 : wlk["c"].AsInt);
                        if (wlkCharUid != humanUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the wlk human uid "
                                + wlkCharUid + " does not match " + humanUID,
                                _node);
                        }

                        // The character is looked up in "cha" and must point back at this wishlink
                        // through "UWP", which makes the link two-way.
                        JSONNode humanNode = FindEntityInJSONArray(json["cha"], wlkCharUid);
                        if (humanNode == null) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the human is missing with uid " + wlkCharUid,
                                _node);
                        }
                        int humanWishlinkUid = (humanNode["UWP"] == null ? -2 : humanNode["UWP"].AsInt);
                        if (humanWishlinkUid != wishlinkUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the human with uid " + wlkCharUid + " does not have UWP set to " + wishlinkUID,
                                _node);
                        }
                    }

                    // Horse present
                    if (horseUID > -1) {
                        // Same -2 sentinel and back-link checks as for the human; horses are also
                        // stored in "cha".
                        int wlkHorseUid = (wlk["h"] == null ? -2 : wlk["h"].AsInt);
                        if (wlkHorseUid != horseUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the wlk horse uid "
                                + wlkHorseUid + " does not match " + horseUID,
                                _node);
                        }

                        JSONNode horseNode = FindEntityInJSONArray(json["cha"], wlkHorseUid);
                        if (horseNode == null) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the horse is missing with uid " + wlkHorseUid,
                                _node);
                        }
                        int horseWishlinkUid = (horseNode["UWP"] == null ? -2 : horseNode["UWP"].AsInt);
                        if (horseWishlinkUid != wishlinkUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_STARTED but the horse with uid " + wlkHorseUid + " does not have UWP set to " + wishlinkUID,
                                _node);
                        }
                    }

                    // Unlike the human and horse checks, this comparison runs unconditionally: an
                    // absent "b" gives -1 from the KPI and -2 from the wlk, so if both lack it the
                    // values differ and this throws, meaning a building uid is required on both
                    // sides.
                    int wlkBuildingUid = (wlk["b"] == null ? -2 : wlk["b"].AsInt);
                    if (wlkBuildingUid != buildingUID) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_STARTED but the building uid in kpi " + buildingUID + " does not match the uid in wlk " + wlkBuildingUid,
                            _node);
                    }

                    // Building exists
                    JSONNode buildingNode = FindEntityInJSONArray(json["b"], wlkBuildingUid);
                    // The building is looked up by the uid taken from the wlk, which the previous
                    // check has tied to the KPI's uid.
                    if (buildingNode == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_STARTED but the building is missing with uid " + wlkBuildingUid,
                            _node);
                    }

                    // Building has got the correct human
                    if (humanUID > -1) {
                        // Slot index 3 reads property "S3" of the building, and an absent slot
                        // returns -100; an absent "cs" in the KPI asks for "S-1", which also gives
                        // -100 unless such a property exists.
                        int buildingHumanUid = FindSlotFromEntityInJSONArray(buildingNode, humanSlotIdx);
                        if (buildingHumanUid != humanUID) {
                            // A different occupant fails outright, whereas an empty slot (-100) is
                            // tolerated only when a WISH_ACTION_CLAIMED KPI records this same
                            // building, human and slot index.
                            if (buildingHumanUid != -100) {
                                throw new GameDataConsistencyException(
                                    "There is a WISH_ACTION_STARTED but the building has got a different human uid "
                                    + humanUID + " in slot idx " + humanSlotIdx,
                                    _node);
                            } else {
                                // Check if there is a claimed KPI with correct building uid and human uid at this slot index
                                Dictionary<string, int> userdataMatch = new Dictionary<string, int>();
                                // All three keys must match for FindKPIInJSONArray to accept a
                                // KPI; for example, b 12, c 5 and cs 0 match only a claimed KPI
                                // whose "d" holds exactly those three values.
                                userdataMatch["b"] = buildingUID;
                                userdataMatch["c"] = humanUID;
                                userdataMatch["cs"] = humanSlotIdx;
                                JSONNode buildingSlotKpiNode = FindKPIInJSONArray(json["k"],
                                    KPI.EKPIType.WISH_ACTION_CLAIMED,
                                    userdataMatch);
                                if (buildingSlotKpiNode == null) {
                                    throw new GameDataConsistencyException(
                                        "There is a WISH_ACTION_STARTED but the building is missing human uid "
                                        + humanUID + " in slot idx " + humanSlotIdx,
                                        _node);
                                }
                            }
                        }
                    }

                    // Building has got the correct horse
                    if (horseUID > -1) {
                        // Mirrors the human slot check, using the horse uid and "hs" and matching
                        // on "h" and "hs" in the claimed-KPI fallback.
                        int buildingHorseUid = FindSlotFromEntityInJSONArray(buildingNode, horseSlotIdx);
                        if (buildingHorseUid != horseUID) {
                            if (buildingHorseUid != -100) {
                                throw new GameDataConsistencyException(
                                    "There is a WISH_ACTION_STARTED but the building has got a different horse uid "
                                    + horseUID + " in slot idx " + horseSlotIdx,
                                    _node);
                            } else {
                                // Check if there is a claimed KPI with correct building uid and horse uid at this slot index
                                Dictionary<string, int> userdataMatch = new Dictionary<string, int>();
                                userdataMatch["b"] = buildingUID;
                                userdataMatch["h"] = horseUID;
                                userdataMatch["hs"] = horseSlotIdx;
                                JSONNode buildingSlotKpiNode = FindKPIInJSONArray(json["k"],
                                    KPI.EKPIType.WISH_ACTION_CLAIMED,
                                    userdataMatch);
                                if (buildingSlotKpiNode == null) {
                                    throw new GameDataConsistencyException(
                                        "There is a WISH_ACTION_STARTED but the building is missing horse uid "
                                        + horseUID + " in slot idx " + horseSlotIdx,
                                        _node);
                                }
                            }
                        }
                    }

                    // Wishlink has got an action producer
                    JSONNode producerNode = FindEntityInJSONArray(json["p"], "a", wishlinkUID);
                    if (producerNode == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_STARTED but a BuildingActionProducer for wlk "
                            + wishlinkUID + " is missing!",
                            _node);
                    }
                } else if (kpi["t"].AsInt == (Int32) KPI.EKPIType.WISH_ACTION_CLAIMED) {
                    // This branch asserts the reverse of the started state: the wishlink is
                    // flagged deleted, back-links are cleared, slots are released and the producer
                    // is finished.
                    int wishlinkUID = kpi["d"]["wlk"].AsInt;
                    int humanUID = kpi["d"]["c"] == null ? -1 : kpi["d"]["c"].AsInt;
                    int horseUID = kpi["d"]["h"] == null ? -1 : kpi["d"]["h"].AsInt;
                    int buildingUID = kpi["d"]["b"] == null ? -1 : kpi["d"]["b"].AsInt;
                    int producerUID = kpi["d"]["p"] == null ? -1 : kpi["d"]["p"].AsInt;
                    int humanSlotIdx = kpi["d"]["cs"] == null ? -1 : kpi["d"]["cs"].AsInt;
                    int horseSlotIdx = kpi["d"]["hs"] == null ? -1 : kpi["d"]["hs"].AsInt;

                    JSONNode wlk = FindEntityInJSONArray(json["wlk"], wishlinkUID);
                    if (wlk == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_CLAIMED but the wlk is missing with uid " + wishlinkUID,
                            _node);
                    }
                    // The wishlink must still be present in "wlk" but flagged with "d" equal to 1;
                    // a missing flag counts as not deleted.
                    if (wlk["d"] == null || wlk["d"].AsInt != 1) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_CLAIMED but the wlk is not deleted! " + wishlinkUID,
                            _node);
                    }

                    // Character present
                    if (humanUID > -1) {
                        // Here the human is looked up by the KPI's own "c" uid, because the
                        // deleted wishlink is not used as the source of the character uid.
                        JSONNode humanNode = FindEntityInJSONArray(json["cha"], humanUID);
                        if (humanNode == null) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the human is missing with uid " + humanUID,
                                _node);
                        }
                        // The check is inverted: "UWP" must no longer equal the wishlink uid, and
                        // a missing "UWP" becomes -2 and passes.
                        int humanWishlinkUid = (humanNode["UWP"] == null ? -2 : humanNode["UWP"].AsInt);
                        if (humanWishlinkUid == wishlinkUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the human with uid " + humanUID + " does not have UWP cleared! " + wishlinkUID,
                                _node);
                        }
                    }

                    // Horse present
                    if (horseUID > -1) {
                        // Same lookup and cleared-link rule for the horse uid from the KPI's "h".
                        JSONNode horseNode = FindEntityInJSONArray(json["cha"], horseUID);
                        if (horseNode == null) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the horse is missing with uid " + horseUID,
                                _node);
                        }
                        int horseWishlinkUid = (horseNode["UWP"] == null ? -2 : horseNode["UWP"].AsInt);
                        if (horseWishlinkUid == wishlinkUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the horse with uid " + horseUID + " does not have UWP cleared! " + wishlinkUID,
                                _node);
                        }
                    }

                    // Building exists
                    JSONNode buildingNode = FindEntityInJSONArray(json["b"], buildingUID);
                    // buildingUID comes from the KPI alone here; if "b" is absent it is -1 and is
                    // found only if some building carries uid -1.
                    if (buildingNode == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_CLAIMED but the building is missing with uid " + buildingUID,
                            _node);
                    }

                    // Building has released the human
                    if (humanUID > -1) {
                        int buildingHumanUid = FindSlotFromEntityInJSONArray(buildingNode, humanSlotIdx);
                        // Only an occupant equal to the claimed human fails; an empty slot (-100)
                        // or any other uid passes.
                        if (buildingHumanUid == humanUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the building does not remove human uid " + humanUID + " from slot idx " + humanSlotIdx,
                                _node);
                        }
                    }

                    // Building has released the horse
                    if (horseUID > -1) {
                        // Same release rule for the horse slot named by "hs".
                        int buildingHorseUid = FindSlotFromEntityInJSONArray(buildingNode, horseSlotIdx);
                        if (buildingHorseUid == horseUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the building does not remove horse uid " + horseUID + " from slot idx " + horseSlotIdx,
                                _node);
                        }
                    }

                    // Action producer exists and is finished
                    JSONNode producerNode = FindEntityInJSONArray(json["p"], producerUID);
                    // The producer is looked up by the uid in the KPI's "p" field, not by the
                    // wishlink as in the started branch.
                    if (producerNode == null) {
                        throw new GameDataConsistencyException(
                            "There is a WISH_ACTION_CLAIMED but the BuildingActionProducer " + producerUID + " is missing!",
                            _node);
                    }
                    // Finished means "s" equals -1; otherwise the producer must carry an "a" that
                    // points at some other wishlink. For example, for wishlink 4, s 2 with a 9
                    // passes, but s 2 with a 4, or s 2 with no "a", throws.
                    if (producerNode["s"] == null || producerNode["s"].AsInt != -1) {
                        if (producerNode["a"] == null || producerNode["a"].AsInt == wishlinkUID) {
                            throw new GameDataConsistencyException(
                                "There is a WISH_ACTION_CLAIMED but the BuildingActionProducer " + producerUID + " is not deleted!",
                                _node);
                        }
                    }
                }
            } // end for each KPI

            // Human has got the specified wlk uid still existing
            for (int i = 0; i < json["cha"].Count; ++i) {
                // This pass runs after all KPIs and covers every character entry, including those
                // no KPI mentioned.
                JSONNode chaNode = json["cha"][i];
                // Characters whose "i" equals -1 are skipped entirely.
                if (chaNode["i"] != null && chaNode["i"].AsInt == -1) {
                    continue;
                }

                // A "UWP" of -1 or none means the character has no wishlink; otherwise the
                // wishlink must exist and name this character in "c" or "h". For example,
                // character 5 with UWP 9 needs a wlk 9 with c 5 or h 5.
                if (chaNode["UWP"] != null && chaNode["UWP"].AsInt != -1) {
                    int charUid = chaNode["u"].AsInt;
                    JSONNode wishlinkNode = FindEntityInJSONArray(json["wlk"], chaNode["UWP"].AsInt);
                    if (wishlinkNode == null) {
                        throw new GameDataConsistencyException(
                            "Wishlink with uid " + chaNode["UWP"].AsInt + " is missing for char with uid " + charUid,
                            _node);
                    }
                    if (wishlinkNode["c"].AsInt != charUid && wishlinkNode["h"].AsInt != charUid) {
                        throw new GameDataConsistencyException(
                            "Wishlink is not associated correctly to char with uid " + charUid
                            + " wlk: " + wishlinkNode.ToString(), _node);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the property name from "S" plus the index and returns its int value; -100 marks
        /// absence and is distinct from the -1 and -2 sentinels used by the caller.
        /// </summary>
        private static int FindSlotFromEntityInJSONArray(JSONNode _entityNode, int _slotIdx) {
            string slotPropertyName = "S" + _slotIdx;
            if (_entityNode[slotPropertyName] != null) {
                return _entityNode[slotPropertyName].AsInt;
            }
            return -100;
        }

        /// <summary>
        /// Linear scan returning the first KPI of the given type whose "d" "u" equals the uid, or
        /// null when none matches.
        /// </summary>
        private static JSONNode FindEntityKPIInJSONArray(JSONNode _node, int _uid, KPI.EKPIType _kpiType) {
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i]["t"].AsInt == (int)_kpiType && _node[i]["d"]["u"].AsInt == _uid) {
                    return _node[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan matching on "d" "wlk"; the first match wins, and the result is null when no
        /// KPI matches or the list is empty.
        /// </summary>
        private static JSONNode FindWishActionKPIInJSONArray(JSONNode _node, int _wlkUID, KPI.EKPIType _kpiType) {
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i]["t"].AsInt == (int)_kpiType && _node[i]["d"]["wlk"].AsInt == _wlkUID) {
                    return _node[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first KPI of the type whose "d" values match every dictionary entry as ints;
        /// an empty dictionary matches the first KPI of that type.
        /// </summary>
        private static JSONNode FindKPIInJSONArray(JSONNode _node, KPI.EKPIType _kpiType,
            Dictionary<string, int> _userdataToMatch) {
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i]["t"].AsInt == (int)_kpiType) {
                    bool matching = true;
                    foreach (KeyValuePair<string,int> kvPair in _userdataToMatch) {
                        if (_node[i]["d"][kvPair.Key].AsInt != kvPair.Value) {
                            matching = false;
                            break;
                        }
                    }
                    if (matching) {
                        return _node[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Requires both the "u" uid and the "t" type id from CEntityFactory to match; returns the
        /// first match or null.
        /// </summary>
        private static JSONNode FindProducerInJSONArray(JSONNode _node, int _uid, Type _producerType) {
            int typeId = CEntityFactory.GetTypeId(_producerType);
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i]["u"].AsInt == _uid && _node[i]["t"].AsInt == typeId) {
                    return _node[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Linear search on "u"; with duplicate uids the first entry wins, and null means no match.
        /// </summary>
        private static JSONNode FindEntityInJSONArray(JSONNode _node, int _uid) {
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i]["u"].AsInt == _uid) {
                    return _node[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Searches on any property; an entry that lacks the property reads as 0 through AsInt, so
        /// searching for the value 0 also matches such entries.
        /// </summary>
        private static JSONNode FindEntityInJSONArray(JSONNode _node, string _property, int _value) {
            for (int i = 0; i < _node.Count; ++i) {
                if (_node[i][_property].AsInt == _value) {
                    return _node[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Convenience overload passing -1, which ReportErrorResponse treats as no additional info
        /// text.
        /// </summary>
        public static void HandleErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response) {
            HandleErrorResponse(_level, _response, -1);
        }

        /// <summary>
        /// Any response that is not a CErrorResponse, including null, is wrapped as
        /// ERR_UNEXPECTED_RESPONSE with its text appended, so callers always receive a non-null
        /// error.
        /// </summary>
        public static CErrorResponse ConvertToErrorResponse(CAsyncResponse _response) {
            CErrorResponse error = _response as CErrorResponse;
            if (error == null) {
                error = new CErrorResponse(CErrorResponse.ERR_UNEXPECTED_RESPONSE);
                error.errorText = "Unexpected response: " + _response;
            }
            return error;
        }

        /// <summary>
        /// Order: normalize, handle the special code, override the level, disable the service, then
        /// report; the caller's _level is only a default that certain codes replace.
        /// </summary>
        public static void HandleErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response, int _additionalInfoLocaId) {
            CErrorResponse error = ConvertToErrorResponse(_response);

            // Code -6 bypasses the normal error dialog: it disables the service, shows a purchase
            // dialog with fixed parameters, and returns without logging or reporting.
            if (error.errorCode == -6) {
                if (CGameServiceManager.Instance != null) {
                    CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
                }

                CPurchaseDoneDialogParams dialogParams = new CPurchaseDoneDialogParams(
                    "PurchaseDoneReLogin",
                    49,
                    11306);
                CLogicManager.Instance.AddLogicExclusive<CPurchaseDoneDialog>(dialogParams);

                return;
            }

            // These codes force FATAL, replacing whatever level the caller passed, including a
            // lower one.
            if (error.errorCode == CErrorResponse.ERR_DOUBLE_LOGIN ||
                error.errorCode == CErrorResponse.ERR_SOLLAFEN ||
                error.errorCode == CErrorResponse.ERR_BLOCKED_PERMANENTLY ||
                error.errorCode == -9 ||
                error.errorCode == CErrorResponse.ERR_BLOCKED_TEMPORARY ||
                error.errorCode == CErrorResponse.ERR_MAINENANCE_MODE ||
                error.errorCode == CErrorResponse.ERR_SESSION ||
                error.errorCode == CErrorResponse.ERR_VERSION) {
                _level = EGameServiceErrorLevel.FATAL;
            } else if (error.errorCode == CErrorResponse.ERR_CHEAT ||
                       error.errorCode == CErrorResponse.ERR_RESPONSE_SEQUENCE) {
                // ERR_CHEAT and ERR_RESPONSE_SEQUENCE are set to RELOGIN regardless of the level
                // passed in.
                _level = EGameServiceErrorLevel.RELOGIN;
            }

            // Any level at or above FATAL in the enum's order sets the service manager's state to
            // DISABLED; the null check covers the case where no manager instance exists.
            if (_level >= EGameServiceErrorLevel.FATAL) {
                if (CGameServiceManager.Instance != null) {
                    CGameServiceManager.Instance.state = EGameServiceState.DISABLED;
                }
            }

            // The already-normalized error is passed on, so the conversion inside
            // ReportErrorResponse returns it unchanged.
            ReportErrorResponse(_level, error, _additionalInfoLocaId);
        }

        /// <summary>
        /// Public on its own, so it can be called without the level override in
        /// HandleErrorResponse; it still converts the response itself.
        /// </summary>
        public static void ReportErrorResponse(EGameServiceErrorLevel _level, CAsyncResponse _response, int _additionalInfoLocaId) {
            CErrorResponse error = ConvertToErrorResponse(_response);
            // ERR_SESSION reloads the game at once and returns before any logging or dialog.
            if (error.errorCode == CErrorResponse.ERR_SESSION) {
                CExternalInterfaceManager.Instance.ReloadGame();
                return;
            }

            // Try to retrieve localized additional info text
            string additionalInfoText = null;
            // -1 means no extra text; any other id is resolved through the localization manager.
            if (_additionalInfoLocaId != -1) {
                additionalInfoText = CDralaviaLocaManager.GetInstance().Get(_additionalInfoLocaId);
            }

            CDralaviaDebug.LogError("Service error: Error Level: " + _level
                + " ErrorResponse: " + error.ToString()
                + " AdditionalInfo: " + additionalInfoText);

            // Levels below NONFATAL are only logged and show no dialog.
            if (_level >= EGameServiceErrorLevel.NONFATAL) {
                CDialogParams dialogParams = new CDialogParams("ServiceErrorReportDialog");
                // FATAL and RELOGIN dialogs can't be exited and don't close on OK, so the attached
                // callback is the only way forward; other levels keep the default close behaviour.
                if (_level == EGameServiceErrorLevel.FATAL) {
                    dialogParams.m_bAllowExit = false;
                    dialogParams.m_bCloseOnOk = false;
                    dialogParams.DelegateDialogResult += OnFatalErrorDialogConfirmed;
                } else if (_level == EGameServiceErrorLevel.RELOGIN) {
                    dialogParams.m_bAllowExit = false;
                    dialogParams.m_bCloseOnOk = false;
                    dialogParams.DelegateDialogResult += OnReLoginErrorDialogConfirmed;
                }
                // The error code is stored as user data so OnFatalErrorDialogConfirmed can choose
                // its action from it.
                dialogParams.m_UserData = error.errorCode;
                switch (error.errorCode) {
                    case CErrorResponse.ERR_MAINENANCE_MODE:
                        dialogParams.TitleLocaId = 10000;
                        dialogParams.DescriptionLocaId = 11330;
                        break;
                    case CErrorResponse.ERR_VERSION:
                        dialogParams.TitleLocaId = 10000;
                        dialogParams.DescriptionLocaId = 11333;
                        break;
                    // These two codes format the error's own errorText into the localized
                    // description for the code.
                    case CErrorResponse.ERR_SOLLAFEN_REGISTER:
                    case CErrorResponse.ERR_SOLLAFEN_LOGIN:
                        dialogParams.TitleLocaId = 11200;
                        dialogParams.DescriptionText = CDralaviaLocaManager.GetInstance().Get(
                            error.GetErrorCodeLocaId(), error.errorText);
                        break;
                    case CErrorResponse.ERR_SESSION:
                        dialogParams.TitleLocaId = 10000;
                        dialogParams.DescriptionLocaId = 11332;
                        break;
                    default:
                        dialogParams.TitleLocaId = 11200;
                        // By default the description is the caller's additional info if one was
                        // resolved, otherwise the text for the error code, followed by a second
                        // localized line formatted with the numeric code.
                        if (additionalInfoText != null) {
                            dialogParams.DescriptionText = additionalInfoText;
                        } else {
                            dialogParams.DescriptionText = CDralaviaLocaManager.GetInstance().Get(error.GetErrorCodeLocaId());
                        }
                        dialogParams.DescriptionText += "\n"
                            + CDralaviaLocaManager.GetInstance().Get(11202, error.errorCode);
                        break;
                }
                // Tutorial hints and button filters are cleared before the exclusive dialog is
                // added.
                if (CTutorialGUI.Instance != null) {
                    CTutorialGUI.Instance.DisableAllTutorialHints();
                }
                CUGuiEventHandlers.ClearButtonFilters();
                CLogicManager.Instance.AddLogicExclusive<CDialogError>(dialogParams);
            }
        }

        /// <summary>
        /// ERR_VERSION opens the store URL from CRGlobals, and every other code reloads the game.
        /// The cast needs m_UserData to hold a boxed int, which ReportErrorResponse sets on each
        /// dialog it builds.
        /// </summary>
        private static void OnFatalErrorDialogConfirmed(CDialogResult _res) {
            int userData = (int)_res.m_DialogParams.m_UserData;
            switch (userData) {
                case CErrorResponse.ERR_VERSION:
                    CExternalInterfaceManager.Instance.OpenUrl(CRGlobals.STORE_URL);
                    break;
                default:
                    CExternalInterfaceManager.Instance.ReloadGame();
                    break;
            }
        }

        /// <summary>
        /// Requests user info again through CLoadupManager; the dialog result itself is not read.
        /// </summary>
        private static void OnReLoginErrorDialogConfirmed(CDialogResult _res) {
            CLoadupManager.Instance.PerformRequestUserInfo();
        }

        /// <summary>
        /// Does nothing when no CHTTPLogManager exists. Otherwise the entry gets a timestamp in
        /// seconds, the build id, the user id and name when a user info manager exists, and the
        /// escaped message.
        /// </summary>
        public static void HTTPLogError(string _errorText, bool _doPushInstantly = false) {
            if (CHTTPLogManager.Instance != null) {
                CHTTPLogEntry logEntry = new CHTTPLogEntry();
                logEntry.timestamp = SDateTime.Now().Seconds;
                logEntry.AddLogData("ver", CRGlobals.BUILD_ID);
                if (CUserInfoManager.Instance != null) {
                    logEntry.AddLogData("unr", CUserInfoManager.Instance.userId);
                    logEntry.AddLogData("name", CUserInfoManager.Instance.userName);
                }
                logEntry.AddLogData("m", WWW.EscapeURL(_errorText));

                CHTTPLogManager.Instance.AddLogEntry(logEntry);
                // By default the entry is only queued; passing true also pushes the queued entries
                // immediately.
                if (_doPushInstantly) {
                    CHTTPLogManager.Instance.PushLogEntries();
                }
            }
        }
    }
}
