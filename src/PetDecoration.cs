/*
 * Places a pet as a map decoration by attaching a Pet component to the child iso object whose name
 * contains Pet, and switches it between two modes whenever edit mode is broadcast. In edit mode
 * the pet idles on the decoration under its original parent; otherwise it moves under the scene
 * transform and wanders from the decoration's tile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class PetDecoration : Decoration
{
    private Pet _pet;
    private Transform _petContainer;

    private IsoTools.Physics.IsoBoxCollider _isoBoxCollider;

    protected override void Awake()
    {
        base.Awake();
        SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
    }

    private void OnDestroy()
    {
        SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
    }

    public void Init(DecorationInstanceData _decorationInstance)
    {
        decorationInstance = _decorationInstance;
        decorationInstance.isInventory = false;
        Init(_decorationInstance.x, _decorationInstance.y, _decorationInstance.direction);
    }

    public void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        base.Init(_x, _y, _dir, true, true);
        SetupPet(_x, _y, _dir);
  
        if (_isoBoxCollider == null)
        {
            _isoBoxCollider = mainIsoObj.GetComponent<IsoTools.Physics.IsoBoxCollider>();
        }

        // Init ends in edit mode, so the pet starts idle at the decoration until edit mode is
        // switched off.
        OnSetEditMode(true);
    }

    /// <summary>
    /// Empty override, so the base class per-frame logic does not run for this decoration.
    /// </summary>
    protected override void Update()
    {
    }

    private void SetupPet(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None)
    {
        IsoTools.IsoObject petContainerIsoObj = null;
        // If several children match, the last one found is used; it is removed from isoObjList and
        // its parent is kept for reattaching the pet in edit mode.
        foreach (var item in isoObjList)
        {
            if (item.name.Contains("Pet"))
            {
                petContainerIsoObj = item;
            }
        }
        isoObjList.Remove(petContainerIsoObj);

        _petContainer = petContainerIsoObj.transform.parent;

        _pet = petContainerIsoObj.gameObject.AddComponent<Pet>();
        if (decorationInstance != null)
            _pet.Init(decorationInstance);
        else
            _pet.Init(_x, _y, id % 90000);

        _pet.SetPosition(_x, _y);
        _pet.ChangeDirection(_dir == DecorationDirection.None ? defaultDirection : _dir);
    }

    public void StartRotate()
    {
        base.StartRotate();
        _pet.ChangeDirection(currentDirection);
    }

    private void OnSetEditMode(bool edit)
    {
        if (edit)
        {
            _pet.SetAnimation(Pet.PetAnimationStatus.Idle);
            _pet.SetPosition(posX, posY);
            _pet.ChangeDirection(currentDirection);
            _pet.transform.SetParent(_petContainer);
        }
        else
        {
            // The position is set before ResetWalkableNode because reachable cells are computed
            // from the pet's current tile.
            _pet.SetPosition(posX, posY);
            _pet.ResetWalkableNode();
            _pet.transform.SetParent(mapController.sceneTransform);
        }
        _pet.SetEditMode(edit);
        // The decoration's collider is active only in edit mode, the opposite of the pet's own
        // collider.
        _isoBoxCollider.enabled = edit;
    }

    public void SetPetDecorationInstance()
    {
        if (_pet != null && decorationInstance != null)
        {
            _pet.decorationInstance = decorationInstance;
        }
    }
}
