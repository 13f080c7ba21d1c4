/*
 * Spawns pooled objects through PathologicalGames PoolManager. Each method creates its category's
 * pool if it is missing, loads Resources/<Category>/<EditorID> on first use, caches it in Prefabs
 * and registers a PrefabPool for it. It then spawns at the given position and calls the
 * component's Spawn. Prefabs is keyed by EditorID alone, so the same ID in two categories reuses
 * whichever prefab was cached first. A failed load is cached as null, so later calls return null
 * without retrying the load.
 */
using PathologicalGames;


using UnityEngine;
using System;
using System.Collections.Generic;

using RalraRix.Data;
public class InstanceManager
{

	public InstanceManager ()
	{
		Prefabs = new Dictionary<string, GameObject> ();
	}
	
	/// <summary>
	/// Maps each EditorID to its loaded prefab, or to null when the load failed.
	/// </summary>
	public Dictionary<string, GameObject> 	Prefabs{ get; private set; }
	
	/// <summary>
	/// Preloads and registers a prefab without spawning it. This gives it the same pool and cache
	/// state the Spawn methods would create on first use.
	/// </summary>
	public void LoadPrefab(string Category, string EditorID){
		
		if(!PathologicalGames.PoolManager.Pools.ContainsKey(Category)){
		
			Logger.Log(Logger.Channel.Bratenor, "No Pool for "+ Category + " -> Creating");
			PathologicalGames.PoolManager.Pools.Create(Category);		
		}
			
		if (!Prefabs.ContainsKey(EditorID)) {
			
			GameObject prefab = (GameObject)Resources.Load(Category +"/"+ EditorID);

			// The entry is added before the null check so a missing asset is remembered and not
			// reloaded.
			Prefabs.Add(EditorID, prefab);
			if(prefab){
				PrefabPool pool = new PathologicalGames.PrefabPool(prefab.transform);
				// Registers the prefab's PrefabPool with the category pool so later Spawn calls
				// can use it.
				PathologicalGames.PoolManager.Pools[Category]._perPrefabPoolOptions.Add(pool);
			}else{
				Logger.LogError(Logger.Channel.Bratenor, EditorID +"not found from resources");
				return;
			}
			
		}
			

		
	}
	
	/// <summary>
	/// Returns null when the map has no EditorID or its prefab is missing. Otherwise the spawned
	/// EnemyBehavior receives the same map through Spawn.
	/// </summary>
	public EnemyBehavior SpawnEnemy(PropertyMap map, Vector3 position){
        Logger.Log(Logger.Channel.Bratenor, "PREFABS LOADED:" + Prefabs.Count);
		string EditorID = map.GetProperty<string>("EditorID");
        if (EditorID == null)
        {
            Logger.LogError(Logger.Channel.Bratenor, "Trying to spawn an unknown enemy with Null EditorID");
            return null;
        }
        if (!PathologicalGames.PoolManager.Pools.ContainsKey("Enemies"))
        {

            Logger.Log(Logger.Channel.Bratenor, "No Pool for Enemies -> Creating");
            PathologicalGames.PoolManager.Pools.Create("Enemies");
        }

        if (!Prefabs.ContainsKey(EditorID))
        {

            GameObject prefab = (GameObject)Resources.Load("Enemies/" + EditorID);

            Prefabs.Add(EditorID, prefab);
            if (prefab)
            {
                PrefabPool pool = new PathologicalGames.PrefabPool(prefab.transform);
                PathologicalGames.PoolManager.Pools["Enemies"]._perPrefabPoolOptions.Add(pool);
            }
            else
            {
                Logger.LogError(Logger.Channel.Bratenor, EditorID + "not found from resources");
                return null;
            }

        }
        else if (!Prefabs[EditorID])
        {
            return null;
        }
		
        Transform trans = PathologicalGames.PoolManager.Pools["Enemies"].Spawn(Prefabs[EditorID], position, Quaternion.identity);


        // Assumes the enemy prefab carries an EnemyBehavior, because eb is used without a check.
        EnemyBehavior eb = trans.GetComponent<EnemyBehavior>();
        eb.Spawn(map);

        return eb;
	}
	
	public Projectile SpawnProjectile(string EditorID, Vector3 position){
		
		
        if (!PathologicalGames.PoolManager.Pools.ContainsKey("Projectiles"))
        {

            Logger.Log(Logger.Channel.Bratenor, "No Pool for Projectiles -> Creating");
            PathologicalGames.PoolManager.Pools.Create("Projectiles");
        }

        if (!Prefabs.ContainsKey(EditorID))
        {

            GameObject prefab = (GameObject)Resources.Load("Projectiles/" + EditorID);

            Prefabs.Add(EditorID, prefab);
            if (prefab)
            {
                PrefabPool pool = new PathologicalGames.PrefabPool(prefab.transform);
                PathologicalGames.PoolManager.Pools["Projectiles"]._perPrefabPoolOptions.Add(pool);
            }
            else
            {
                Logger.LogError(Logger.Channel.Bratenor, EditorID + "not found from resources");
                return null;
            }

        }
        else if (!Prefabs[EditorID])
        {
            return null;
        }
		
		Transform trans = PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(Prefabs[EditorID], position, Quaternion.identity);
		Projectile p = trans.GetComponent<Projectile>();
        // Without a Projectile component this logs an error and returns null, but the pooled
        // object stays spawned.
        if (!p) Debug.LogError("No Projectile script attached!");
        else
		p.Spawn();
		return p;
	}
	
	public Explosion SpawnExplosion(string EditorID, Vector3 position){
 
        if (!PathologicalGames.PoolManager.Pools.ContainsKey("Explosions"))
        {

            Logger.Log(Logger.Channel.Bratenor, "No Pool for Projectiles -> Creating");
            PathologicalGames.PoolManager.Pools.Create("Explosions");
        }

        if (!Prefabs.ContainsKey(EditorID))
        {

            GameObject prefab = (GameObject)Resources.Load("Explosions/" + EditorID);

            Prefabs.Add(EditorID, prefab);
            if (prefab)
            {
                PrefabPool pool = new PathologicalGames.PrefabPool(prefab.transform);
                PathologicalGames.PoolManager.Pools["Explosions"]._perPrefabPoolOptions.Add(pool);
            }
            else
            {
                Logger.LogError(Logger.Channel.Bratenor, EditorID + "not found from resources");
                return null;
            }

        }
        else if (!Prefabs[EditorID])
        {
            return null;
        }
		Transform trans = PathologicalGames.PoolManager.Pools["Explosions"].Spawn(Prefabs[EditorID], position, Quaternion.identity);
		Explosion e = trans.GetComponent<Explosion>();
        // Without an Explosion component this logs an error and returns null, but the pooled
        // object stays spawned.
        if (!e) Debug.LogError("No explosion script attached!");
        else
		e.Spawn();
		return e;
	}
}
