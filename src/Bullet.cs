/*
 * Moves a projectile each frame, either homing on a live enemy target or flying straight once the
 * target is gone. The spawner sets srcLocalPos, srcWorldPos and the target through SetTarget so
 * the projectile can orient itself and stretch its tail. On hit it damages the target, applies
 * area damage through Game and spawns a short scaling blast effect. It removes itself when the
 * game ends or it leaves the grid bounds.
 */
using UnityEngine;
using DG.Tweening;



	public class Bullet : MonoBehaviour 
	{

        public GameObject blastPre;
        public GameObject blastParticlePre;
        public int damage = 10;
        public int blastDamage;
        public GameObject tail;
        public GameObject target;
        public int level;
        public Vector3 dir;

        /// <summary>
        /// Cached Game component, found on first use by looking up the object named "Main Camera".
        /// </summary>
        Game _ga;
        Game ga
        {
            get
            {
                if (_ga == null)
                {
                    _ga = GameObject.Find("Main Camera").GetComponent<Game>();
                   
                }
                return _ga;
            }
        }

		// Update is called once per frame

		void Update () {

            # region check finish and pause
            // At game end every projectile removes itself; while stopped it skips movement, which
            // pauses it in place.
            if (GameInfo.instance.state == GameState.END)
            {
                Destroy(this.gameObject);
                return;
            }
            if (GameInfo.instance.state == GameState.STOP)
            {
                return;
            }
        # endregion

            // // handle rotation
            Vector3 bulletDir = transform.position - srcWorldPos;
            // Faces the bullet along the line from its launch point, as an angle measured from up
            // in the range 0 to 360.
            float r = Angle360(Vector3.up, bulletDir);
            Vector3 newEul = new Vector3(0, 0, r);
            Quaternion newQuat = transform.localRotation;
            newQuat.eulerAngles = newEul;
            transform.localRotation = newQuat;
            // check target
            if (target && Game.instance.isEnemyInBattle(target) && target.GetComponent<EnemyCell>().isValid())
            {

                Vector3 tailDis = transform.localPosition - srcLocalPos;
                Vector3 tailSize = tail.transform.localScale;
                // Stretches the tail to the distance flown from the launch point minus 10, never
                // below 0: 25 units flown gives a length of 15.
                tailSize.y = Mathf.Max(0, tailDis.magnitude - 10);
                tail.transform.localScale = tailSize;

          
                // local
                dir = target.transform.localPosition - transform.localPosition;
                dir.Normalize();
                // Homing speed grows with level: level 2 gives 240 + 40 = 280 units per second.
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, target.transform.localPosition, (240 + 20 * level) * Time.deltaTime);
                Vector3 dd = transform.localPosition - target.transform.localPosition;
                if (dd.magnitude <= 1.0f)
                {
                    // Destroy is deferred to the end of the frame, so the damage and blast code
                    // below still runs.
                    Destroy(this.gameObject);

                    target.GetComponent<EnemyCell>().Damage(damage);

                    Audio.inst.Bomb();
                    Game.instance.BlastDamage(transform.localPosition, blastDamage, 60);
                    GameObject blast = GameObject.Instantiate(blastPre, Vector3.zero,Quaternion.identity) as GameObject;
                    blast.transform.parent = ga.grid.transform;
                    blast.transform.position = target.transform.position;
                    blast.transform.localScale = Vector3.one;
                    // The blast grows to 1.2 over 0.2 seconds and is then destroyed.
                    blast.transform.DOScale(new Vector2(1.2f, 1.2f), 0.2f).OnComplete(() => { DestroyObject(blast); });
                    return;
                }
               

                    
                }
            else
            {
                target = null;
                tail.SetActive(false);
                // Without a valid target it keeps its last direction at the base speed of 240,
                // ignoring level.
                transform.localPosition += dir * 240 * Time.deltaTime;
            }
            

            // Removed once more than 40 units past the startCell or endCell edges of the grid.
            if (transform.localPosition.x < ga.startCell.transform.localPosition.x - 40 ||
              transform.localPosition.x > ga.endCell.transform.localPosition.x + 40 ||
              transform.localPosition.y > ga.startCell.transform.localPosition.y + 40 ||
              transform.localPosition.y < ga.endCell.transform.localPosition.y - 40)
                Destroy(this.gameObject);

        }

        /// <summary>
        /// The sign of the cross product's z picks the side: from up towards left gives 90, towards
        /// right gives 270.
        /// </summary>
        float Angle360(Vector3 from_, Vector3 to_)
        {
            if (Vector3.Cross(from_, to_).z > 0)
                return Vector3.Angle(from_, to_);
            else
                return 360 - Vector3.Angle(from_, to_);
        }


        public void SetTarget(GameObject go)
        {
            target = go;
            // Sets dir now so a straight flight direction exists even if the target is lost before
            // the first Update; go must not be null.
            dir = target.transform.localPosition - transform.localPosition;
            dir.Normalize();
        }
        public void SetDamage(int dmg)
        {
            this.damage = dmg;
        }
        public void SetBlast(int dmg)
        {
            this.blastDamage = dmg;
        }
        public Vector3 srcLocalPos;
        public Vector3 srcWorldPos;
    }
