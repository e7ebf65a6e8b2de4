/*
 * Carries items on an obstacle. OnSpawn asks the item controller for a main item and an optional
 * sub item for this row, and appended items start at zero scale and tween into evenly spaced
 * slots. While a dash item is held, landing blocks input; landing end restores input and hands
 * each item still held to the controller as dropped. CheckDrop runs first in each path so items
 * already dropped are pruned from the list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ItemObstacleBehaviour : ObstacleBehaviour {

	ItemObstacleBehaviourDesc _desc;

	List<GameItem> _items;

	public ItemObstacleBehaviour(ItemObstacleBehaviourDesc desc) {
		_desc = desc;
	}

	public override void OnSpawn() {
		_items = new List<GameItem>();

		var itemName = Controller.Item.GetNextItem(Obstacle.RowIndex);
		if (!string.IsNullOrEmpty(itemName)) {
			AddItem(itemName);
		}
		var subItemName = Controller.Item.GetNextSubItem(Obstacle.RowIndex);
		if (!string.IsNullOrEmpty(subItemName)) {
			AppendItem(subItemName);
		}
	}

	public void AddItem(string itemName) {
		_items.Add(Controller.Item.SpawnItem(itemName, Obstacle.gameObject, Obstacle.Data.CenterOffset));
	}

	public void AppendItem(string itemName) {
		CheckDrop();
		var item = Controller.Item.SpawnItem(itemName, Obstacle.gameObject, Obstacle.Data.CenterOffset);
		item.transform.localScale = Vector3.zero;
		_items.Add(item);
		RePositioningItems();
		ReScalingItems();
	}

	void RePositioningItems() {
		// A single item stays at the center offset it was spawned with.
		if (_items.Count <= 1) {
			return;
		}

		float distance = .4f;
		// Items are spaced 0.4 apart and centered on zero: with three items the targets are -0.4,
		// 0 and 0.4.
		float position = .5f * -distance * (_items.Count - 1);
		foreach (var item in _items) {
			// Copied per iteration so each tween closure keeps its own target.
			var targetPosition = position;
			DOTween.To(() => item.Position.x, p => item.Position.x = p, targetPosition, .5f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutQuart);
			position += distance;
		}
	}

	void ReScalingItems() {
		foreach (var item in _items) {
			if (item.transform.localScale.x >= 1f && item.transform.localScale.y >= 1f) {
				continue;
			}
			item.transform.DOScale(Vector3.one, .5f).SetUpdate(UpdateType.Fixed).SetEase(Ease.OutQuart);
		}
	}

	void CheckDrop() {
		// Walks backwards so RemoveAt does not skip the element after a removed one.
		for (int i = _items.Count - 1; i >= 0; i--) {
			var item = _items[i];
			if (item.IsDrop) {
				_items.RemoveAt(i);
			}
		}
	}

	public override void OnDespawn() {
		// Guards against a despawn on an instance whose OnSpawn never ran.
		if (_items == null) {
			return;
		}
		for (int i = _items.Count - 1; i >= 0; i--) {
			var item = _items[i];
			item.MarkAsRemove();
		}
		_items.Clear();
	}

	void Drop() {
		CheckDrop();

		if (_items.Count > 0) {
			// 이펙트가 있으면
			if (!string.IsNullOrEmpty(_desc.DropEffectName)) {
				var sortingLayer = SortingLayer.ObstacleNear.GetName();
				var effect = Controller.Effect.SpawnEffect(_desc.DropEffectName, 1.15f, sortingLayer);
				ObjectFollowBehaviour.Initialize(effect.gameObject, Obstacle.transform, effect.Offset + Obstacle.Data.CenterOffset);
			}
			_items.RemoveFor(item => {
				Controller.OnDropItem(item);
			});
		}
	}

	public override void OnLandingStart(int y, JumpOption option, int addedDistance) {
		CheckDrop();
		_items.ForEach(item => {
			if (item.Data.ItemType == GameItem.Type.Dash) {
				Controller.SetInput(false);
			}
		});
	}

	public override void OnLandingEnd(int y, JumpOption option, int addedDistance) {
		CheckDrop();
		_items.ForEach(item => {
			if (item.Data.ItemType == GameItem.Type.Dash) {
				Controller.SetInput(true);
			}
		});
		Drop();
	}
}
