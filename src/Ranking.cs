/*
 * Fills two leaderboard panels: one for endless and one for the square grid. Every frame the
 * player's own row is written from PlayerPrefs, with both panels sharing one stored rank. Generate
 * binds the row Text slots for the chosen board, then asks CloudServer for the player's rank and
 * the top ranks, passing itself for the results. SetRanks writes one row by its rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ranking : MonoBehaviour
{
    public GameObject[] Prefabs;
    public GameObject[] Prefabs2;

    public Text[] Ranks;
    public Text[] Names;
    public Text[] Scores;

    public Text[] MyRank;
    public Text[] MyName;
    public Text[] MyScore;

    private void Start()
    {

        
    }

    private void Update()
    {
        MyName[0].text = PlayerPrefs.GetString("Name");
        // Shows 999 when no rank has been stored.
        MyRank[0].text = "第" + PlayerPrefs.GetInt("PlayerRank",999) + "名";
        MyScore[0].text = "第" + PlayerPrefs.GetInt("无尽最高进度", 0) + "关";

        MyName[1].text = PlayerPrefs.GetString("Name");
        MyRank[1].text = "第" + PlayerPrefs.GetInt("PlayerRank",999) + "名";
        MyScore[1].text = "第" + PlayerPrefs.GetInt("方阵最高进度", 0) + "关";
    }
    public void SetRanks(int rank, string name, int score)
    {
        // Ranks are 1-based, so rank 1 fills slot 0. A rank above the slot count throws.
        Ranks[rank-1].text = "第" + rank + "名";
        Names[rank-1].text = name;
        Scores[rank-1].text = "第" + score + "关";
    }
    public void Generate(string board)
    {
        CloudServer cloud = FindObjectOfType<CloudServer>();
        if (board == "无限排行榜")
        {
            for (int i = 0, j = Prefabs.Length; i < j; i++)
            {
                // Each row's Text children are expected in the order rank, name, score.
                Ranks[i] = Prefabs[i].GetComponentsInChildren<Text>()[0];
                Names[i] = Prefabs[i].GetComponentsInChildren<Text>()[1];
                Scores[i] = Prefabs[i].GetComponentsInChildren<Text>()[2];
            }
            cloud.GetPlayerRank(PlayerPrefs.GetInt("无尽最高进度", 0),board);
        }
        else if (board == "方阵排行榜")
        {
            for (int i = 0, j = Prefabs.Length; i < j; i++)
            {
                Ranks[i] = Prefabs2[i].GetComponentsInChildren<Text>()[0];
                Names[i] = Prefabs2[i].GetComponentsInChildren<Text>()[1];
                Scores[i] = Prefabs2[i].GetComponentsInChildren<Text>()[2];
            }
            cloud.GetPlayerRank(PlayerPrefs.GetInt("方阵最高进度", 0), board);
        }
        // Runs after the slots are bound. An unknown board name leaves the slots from any earlier
        // call in place.
        cloud.GetRanks(board,this);
    }
}
