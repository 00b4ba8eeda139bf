/*
 * Moves one bullet fired by a gun tower. While its target is still in battle and valid, it homes
 * in, turns its sprite along its path, stretches its tail and deals damage on contact. When the
 * target is lost it keeps its last heading and is destroyed once it leaves the board's bounds.
 */
using UnityEngine;

public class GunBullet : MonoBehaviour {

    private Game _ga;
    private Game ga{
        get {
            if (_ga == null) {
                _ga = GameObject.Find ("Main Camera").GetComponent<Game>();
            }
            return _ga;
        }
    }

    public GameObject tail;
    public int level;

    public int damage = 10;
    public GameObject target;
    public Vector3 dir;
    public Vector3 srcLocalPos;
    public Vector3 srcWorldPos;

    void Update () {
        // Only STOP pauses the bullet; in other states it keeps moving.
        if (GameInfo.instance.state == GameState.STOP) {
            return;
        }

        if (target && Game.instance.isEnemyInBattle(target) && target.GetComponent<EnemyCell>().isValid()) {
            // The angle comes from the travel so far in world space, measured from up with
            // Angle360, and is applied as a z rotation so the sprite points along its path.
            Vector3 dir1 = transform.position - srcWorldPos;
            float deltaAngle = Angle360(Vector3.up,dir1);

            Quaternion q = this.transform.localRotation;
            q.eulerAngles = new Vector3(0, 0, deltaAngle);
            this.transform.localRotation = q;

            Vector3 localDir = this.transform.localPosition-srcLocalPos;


            Vector3 tailSize = tail.transform.localScale;
            // The tail grows with the distance from the muzzle less 10 units, so it stays hidden
            // for the first 10 units.
            tailSize.y = Mathf.Max(0,localDir.magnitude - 10);
            tail.transform.localScale = tailSize;


            dir = target.transform.localPosition - transform.localPosition;
            dir.Normalize();

            // Speed grows with tower level: 360 units/s for level 0 and 510 for level 5.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target.transform.localPosition, (360+30*level) * Time.deltaTime);
            
            if((transform.localPosition - target.transform.localPosition).magnitude <= 1){
                // Destroy takes effect at the end of the frame, so the sound and damage below
                // still run.
                Destroy(gameObject);

                Audio.inst.GunDamage();

                target.GetComponent<EnemyCell>().Damage(damage);
            }
        } else {
            target = null;
            tail.SetActive(false);
            transform.localPosition += dir*360*Time.deltaTime;

            // The start cell marks the left and top edges and the end cell the right and bottom; a
            // lost bullet is removed 40 units beyond them.
            if(transform.localPosition.x < ga.startCell.transform.localPosition.x - 40||
                transform.localPosition.x > ga.endCell.transform.localPosition.x + 40 ||
                transform.localPosition.y > ga.startCell.transform.localPosition.y + 40 ||
                transform.localPosition.y < ga.endCell.transform.localPosition.y - 40) {
                Destroy(gameObject);
            }
        }
    }
    
    public void SetTarget(GameObject go) {
        target = go;
        
        dir = target.transform.localPosition - transform.localPosition;
        dir.Normalize();
    }

    public void SetDamage(int dmg) {
        damage = dmg;
    }

    /// <summary>
    /// Returns 0 to 360 degrees counterclockwise from from_: for from_ up, a vector pointing left
    /// gives 90 and one pointing right gives 270.
    /// </summary>
    private float Angle360(Vector3 from_, Vector3 to_) {
        if (Vector3.Cross(from_, to_).z > 0) {
            return Vector3.Angle(from_, to_);
        } else {
            return 360 - Vector3.Angle(from_, to_);
        }
    }
}
