/*
 * Runs a fake update screen through FakeUpdateInterface and returns to NMenu when it is done. In
 * normal mode it asks AMEvents whether to show the popup; if not, it ends at once, and otherwise
 * it subscribes to status events and passes AMEvents the status list. In test mode it steps
 * through Statuses itself, showing each one at half rotate speed until testTimer passes TestTime.
 * Both paths end through HandleEndShowStatus, which waits one second before calling EndFakeUpdate.
 */
using UnityEngine;
using System.Collections;

public class FakeUpdateLogics : MonoBehaviour
{

    public FakeUpdateInterface Interface;
    public string[] Statuses;
    public float TestTime;

    bool test = false;

    int testStatus = 0;
    float testTimer = 0f;
	// Use this for initialization
	void Start ()
    {
        // Statuses needs at least one entry here.
        Interface.Status = Statuses[0];
        Interface.SetRotateSpeed(0.5f);
        if (NMenu.Instance.FakeUpdateTest)
        {
            Start_Test();
        }
        else Start_Normal();
	}

    void Start_Normal()
    {
        bool showUpdate = AMEvents.AMEvents.isShowStartPopup();
        if (!showUpdate)
        {
            NMenu.Instance.EndFakeUpdate();
            return;
        }

        AMEvents.AMEvents.ChangeStatus += HandleChangeStatus;
        AMEvents.AMEvents.EndShowStatus += HandleEndShowStatus;
        AMEvents.AMEvents.SetStatus(Statuses, true);
    }

    void OnDestroy()
    {
        // The AMEvents events are static, so the handlers are removed here to stop callbacks
        // reaching a destroyed object.
        AMEvents.AMEvents.ChangeStatus -= HandleChangeStatus;
        AMEvents.AMEvents.EndShowStatus -= HandleEndShowStatus;
    }

    private void Start_Test()
    {
        test = true;
        Test_Next();
    }

    void Test_Next()
    {
        if (testStatus < Statuses.Length)
        {
            HandleChangeStatus(Statuses[testStatus], 0.5f);
            testTimer = 0f;
            testStatus++;
        }
        else
        {
            // This is cleared before ending so that Update stops calling Test_Next and End starts
            // only once.
            test = false;
            HandleEndShowStatus();
        }
    }

    void HandleEndShowStatus()
    {
        StartCoroutine("End");
    }

    IEnumerator End()
    {
        yield return new WaitForSeconds(1f);
        Debug.Log("End Fake Update.");
        NMenu.Instance.EndFakeUpdate();
    }

    void HandleChangeStatus(string arg1, float arg2)
    {
        Debug.Log("Change status to " + arg1);
        Interface.Status = arg1;
        Interface.SetRotateSpeed(arg2);
    }

	// Update is called once per frame
	void Update ()
    {
        if (test)
        {
            if (testTimer > TestTime)
            {
                Test_Next();
            }
            else
            {
                testTimer += Time.deltaTime;
            }
        }
    }

    
}
