using UnityEngine;

public class Sender : MonoBehaviour
{
    public int duration;
    public Sender()
    {
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void FixedUpdate() {
        
    }
}
