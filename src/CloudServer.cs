/*
 * Keeps one account session with the cloud service for the game through the CotcSdk. On start it
 * either reuses the Gamer held by GamerInstance or logs in with an address built from the device
 * identifier. After login it pulls several balances and one stored value and writes each into
 * PlayerPrefs, so the rest of the game reads them locally. The setters post to the server first
 * and update the matching PlayerPrefs entry only in their success callbacks. Every call other than
 * Login goes through the Gamer field or GamerInstance's Gamer, so a login must have completed
 * first.
 */
using System;
using System.Collections;
using CotcSdk;
using UnityEngine;
using UnityEngine.UI;

public class CloudServer : MonoBehaviour
{
    public CotcGameObject cotc;
    /// <summary>
    /// Set either from Ins at start or in the login callback; most server methods below dereference
    /// this field.
    /// </summary>
    public Gamer Gamer;
    public GamerInstance Ins;

    private void Start()
    {
        // Start runs on each copy, so a second instance destroys itself and goes no further.
        if (FindObjectsOfType<CloudServer>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        cotc = FindObjectOfType<CotcGameObject>();
        Ins = FindObjectOfType<GamerInstance>();

        // A Gamer already held by the persistent GamerInstance is reused, so a scene loaded after
        // a login does not log in again.
        if (!Ins.IsSignedIn())
        {
            Login();
        }
        else
        {
            Gamer = Ins.Gamer;
        }
    }

    private void Update()
    {
    }

    private void Login()
    {
        // GetCloud resolves asynchronously; the login runs inside its callback, and everything
        // after it waits for the server's answer.
        cotc.GetCloud().Done(delegate(Cloud cloud)
        {
            // The account address is derived from the device identifier, so the same device
            // reaches the same account each time.
            cloud.Login("email", SystemInfo.deviceUniqueIdentifier + "@combo.com", "Password").Done(delegate(Gamer gamer)
            {
                // Gamer must be set before the GetBalance and GetValue calls below, because they
                // read this field.
                Gamer = gamer;
                Debug.Log("Signed in succeeded (ID = " + gamer.GamerId + ")");
                Debug.Log("Login data: " + gamer);
                Debug.Log("Server time: " + (string)gamer["servertime"]);
                PlayerPrefs.SetString("Name", gamer["profile"]["displayName"]);
                // With no argument this reads the same default key that SetBalance uses.
                GetBalance();
                GetBalance("Money");
                GetBalance("无尽最高进度");
                GetBalance("方阵最高进度");
                GetBalance("闯关进度");
                GetValue("Sets");
                // Stored on the GamerInstance so that later scenes, and PostScore and GetRanks,
                // find the signed-in gamer.
                Ins.Gamer = gamer;
                StartCoroutine(NoticeText("登入成功！"));
            }, delegate(Exception ex)
            {
                CotcException ex2 = (CotcException)ex;
                Debug.LogError("Failed to login: " + ex2.ErrorCode + " (" + ex2.HttpStatusCode + ")");
                StartCoroutine(NoticeText("登入失败，" + ex2.HttpStatusCode));
            });
        });
    }

    public void SetName(string Name)
    {
        Bundle bundle = Bundle.CreateObject();
        bundle["displayName"] = new Bundle(Name);
        // PlayerPrefs "Name" changes only after the server accepts; PostScore sends that stored
        // name with each score.
        Gamer.Profile.Set(bundle).Done(delegate(Done profileRes)
        {
            Debug.Log("Profile data set: " + profileRes);
            PlayerPrefs.SetString("Name", Name);
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not set profile data due to error: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
        });
    }

    public void SetBalance(int value, string key = "IQCrystal")
    {
        // A transaction adds the value to the stored balance rather than replacing it, e.g.
        // posting 1 to a balance of 4 gives 5; on success the local copy is updated by the same
        // sum.
        Bundle data = Bundle.CreateObject(key, value);
        Gamer.Transactions.Domain("private").Post(data).Done(delegate(TransactionResult postTransactionRes)
        {
            Debug.Log("Transaction posted: " + postTransactionRes);
            PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + value);
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Failed post transaction: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
        });
    }

    private void GetBalance(string key = "IQCrystal")
    {
        // Balance returns every balance of the domain in one bundle; only the requested key is
        // looked at.
        Gamer.Transactions.Domain("private").Balance().Done(delegate(Bundle getBalanceRes)
        {
            if (getBalanceRes.Has(key))
            {
                Debug.Log("Current balance: " + getBalanceRes[key]);
                // A progress key at 0 is raised to 1 by posting a delta of 1.
                if (key == "闯关进度" && getBalanceRes[key].AsInt(0) == 0)
                {
                    SetBalance(1, key);
                    PlayerPrefs.SetInt(key, 1);
                }

                PlayerPrefs.SetInt(key, getBalanceRes[key].AsInt(0));
            }
            else if (key == "闯关进度")
            {
                // A missing key is created by posting to it: progress starts at 1, any other key
                // at 0.
                SetBalance(1, key);
            }
            else
            {
                SetBalance(0, key);
            }
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not get balance: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
            // A failed read says nothing of the balance, so only a delta of 0 is posted, for
            // progress too: it creates a missing key and adds nothing to an existing balance.
            SetBalance(0, key);
        });
    }

    private void GetValue(string Key)
    {
        // The response nests the value under "result", keyed again by the requested key.
        Gamer.GamerVfs.Domain("private").GetValue(Key).Done(delegate(Bundle getUserValueRes)
        {
            Bundle bundle = getUserValueRes["result"];
            Debug.Log("User data: " + bundle[Key]);
            // Drops the first and last characters of the value's string form: the second index
            // uses the original length, which after the first removal points at the last
            // character, e.g. "x1y" becomes "1y" and then "1".
            PlayerPrefs.SetString(Key, bundle[Key].ToString().Remove(0, 1).Remove(bundle[Key].ToString().Length - 2, 1));
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not get user data due to error: " + ex2.ErrorCode + " (" +
                           ex2.ErrorInformation + ")");
            // Any failure, not only a missing key, writes a default: "Sets" gets "1" and other
            // keys an empty string.
            if (Key == "Sets")
            {
                SetValue(Key, "1");
            }
            else
            {
                SetValue(Key, "");
            }
        });
    }

    public void SetValue(string Key, string Value)
    {
        Bundle userValue = new Bundle(Value);
        Gamer.GamerVfs.Domain("private").SetValue(Key, userValue).Done(delegate(Done setUserValueRes)
        {
            Debug.Log("User data set: " + setUserValueRes);
            PlayerPrefs.SetString(Key, Value);
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not set user data due to error: " + ex2.ErrorCode + " (" +
                           ex2.ErrorInformation + ")");
        });
    }

    public void PostScore(string Board, int value)
    {
        // Posts to the named board ordered highest first, with the stored player name attached;
        // the returned rank is kept under the board name plus a suffix.
        Ins.Gamer.Scores.Domain("private").Post(value, Board, ScoreOrder.HighToLow, PlayerPrefs.GetString("Name"), false)
            .Done(delegate(PostedGameScore postScoreRes)
            {
                Debug.Log("Post score: " + postScoreRes);
                PlayerPrefs.SetInt(Board + "排名", postScoreRes.Rank);
            }, delegate(Exception ex)
            {
                CotcException ex2 = (CotcException)ex;
                Debug.LogError("Could not post score: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
            });
    }

    public void GetRanks(string Board, Ranking ranking)
    {
        // Requests the first page of up to 100 best scores and passes each rank, display name and
        // value, cast to int, to the Ranking object.
        Ins.Gamer.Scores.Domain("private").BestHighScores(Board, 100, 1).Done(delegate(PagedList<Score> bestHighScoresRes)
        {
            foreach (Score item in bestHighScoresRes)
            {
                ranking.SetRanks(item.Rank, item.GamerInfo["profile"]["displayName"], (int)item.Value);
                Debug.Log(item.Rank + ". " + (string)item.GamerInfo["profile"]["displayName"] + ": " + item.Value);
            }
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not get best high scores: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
        });
    }

    public void GetPlayerRank(int value, string board)
    {
        // Asks for the rank of the given score value on the board; the result goes only to
        // PlayerPrefs "PlayerRank".
        Gamer.Scores.Domain("private").GetRank(value, board).Done(delegate(int getRankRes)
        {
            Debug.Log("Rank for score: " + getRankRes);
            PlayerPrefs.SetInt("PlayerRank", getRankRes);
        }, delegate(Exception ex)
        {
            CotcException ex2 = (CotcException)ex;
            Debug.LogError("Could not get rank for score: " + ex2.ErrorCode + " (" + ex2.ErrorInformation + ")");
        });
    }

    public IEnumerator NoticeText(string text)
    {
        if (GameObject.FindGameObjectsWithTag("Notice").Length != 0)
        {
            // Destroy takes effect at the end of the frame, so repeating the search in each step
            // returns the same objects and every earlier notice is removed.
            for (int i = 0; i < GameObject.FindGameObjectsWithTag("Notice").Length; i++)
            {
                Destroy(GameObject.FindGameObjectsWithTag("Notice")[i]);
            }
        }

        // Needs an object named "Canvas" in the scene and a "Notice" prefab under Resources.
        GameObject Notice = Instantiate(Resources.Load<GameObject>("Notice"), GameObject.Find("Canvas").transform);
        Notice.SetActive(true);
        Notice.GetComponentInChildren<Text>().text = text;
        // The notice stays for 2 seconds of scaled game time before it is destroyed.
        yield return new WaitForSeconds(2f);
        Destroy(Notice);
    }
}
